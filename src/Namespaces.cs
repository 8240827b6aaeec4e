// Namespaces the game imports but uses nothing from.
namespace SimpleDatabase
{
}

namespace Pool
{
}

namespace CraftClicker.Monster
{
}

namespace CraftClicker.NavigationButtons
{
}

namespace Alvario.Modules.System
{
}
