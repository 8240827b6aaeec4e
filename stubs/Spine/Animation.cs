// Stand-in for Spine's Spine.Animation: a named animation of a skeleton (no timelines here).
namespace Spine
{
    public class Animation
    {
        public Animation(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
