namespace Campus.Learning.Common
{
    /// <summary>
    /// Stored as int; 0 is unKnown, so a default value means unKnown.
    /// </summary>
    public enum EWorkMode : int
    {
        unKnown = 0,
        BELRONO = 1,
        LIC = 2,
        // режимы, которые различают страницы и элементы управления (031, 032)
        Tester = 3,
        LICScheduler = 4,
        WSClient = 5,
        Light = 6,
        Heavy = 7,
    }
}
