// Stand-in for the Tune SDK's TuneSDK.TuneEvent: a named measurement event with an optional level.
namespace TuneSDK
{
    public class TuneEvent
    {
        public string name;
        public int? level;

        public TuneEvent(string name)
        {
            this.name = name;
        }
    }
}
