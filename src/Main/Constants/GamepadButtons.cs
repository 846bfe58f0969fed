namespace Main.Constants
{
    /// <summary>
    /// Labels of the gamepad buttons as printed on the console's controller.
    /// </summary>
    static class GamepadButtons
    {
        /// <summary>
        /// The confirm button (Buttons.A), labelled O on this controller.
        /// </summary>
        public const string A = "O";
    }
}
