namespace Alvario.Modules.Core
{
    /// <summary>
    /// A module that can be registered at the ModuleManager.
    /// </summary>
    public interface IModule
    {
        /// <summary>
        /// Called once the module has been registered.
        /// </summary>
        void OnRegister();
        /// <summary>
        /// Called when the game has finished loading.
        /// </summary>
        void OnGameInitialized();
        /// <summary>
        /// Called when the module is unregistered.
        /// </summary>
        void Dispose();
    }
}
