namespace Campus.Learning.Common
{
    public enum EWorkMode : int
    {
        unKnown = 0,
        BELRONO = 1,
        LIC = 2,
    }
}
