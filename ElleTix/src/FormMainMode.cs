namespace QuaviNor
{
    /// <summary>
    /// The recorder modes, stored as RecordingMode.
    /// </summary>
    public class FormMainMode
    {
        public const int StartStandard = 0;
        public const int StartDualMono = 1;
        public const int StartTimeShift = 2;
    }
}
