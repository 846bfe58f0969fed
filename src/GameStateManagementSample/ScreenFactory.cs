using System;
using GameStateManagement;

namespace GameStateManagementSample
{
    /// <summary>
    /// The screen factory is responsible for creating instances of
    /// each game screen.
    /// </summary>
    public class ScreenFactory : IScreenFactory
    {
		
        /// <summary>
        /// Creates a screen instance from a type.
        /// </summary>
        public GameScreen CreateScreen(Type screenType)
        {
            // Since all our screens have default constructors we can just
            // use Activator.CreateInstance.
            return Activator.CreateInstance(screenType) as GameScreen;
        }
    }
}
