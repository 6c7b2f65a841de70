namespace EndNote
{
    /// <summary>
    /// Enumerations shared by the library code.
    /// </summary>
    public class Enumerations
    {
        /// <summary>
        /// Record formats told apart by Utils.GetRecFormatFromData; only RT_UNKNOWN_FORMAT is 0.
        /// </summary>
        public enum FileFormat
        {
            RT_UNKNOWN_FORMAT = 0,
            RT_DOCJET_1,
            RT_DOCJET_2,
            RT_VERSION_2,
            RT_VERSION_3,
            RT_VERSION_4,
            RT_VERSION_5,
            RT_VERSION_6,
            RT_VERSION_7,
            RT_VERSION_8,
            RT_VERSION_9
        }
    }
}
