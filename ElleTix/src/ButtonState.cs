namespace QuaviNor
{
    /// <summary>
    /// The states FormYAR.ButtonStates gives its buttons. Enable is the row yyButton draws
    /// enabled; the others are handled by ButtonStates itself.
    /// </summary>
    public class ButtonState
    {
        public const int Enable = 2;
        public const int Disable = 3;
        public const int DisableToHide = 4;
        public const int DisableToShow = 5;
    }
}
