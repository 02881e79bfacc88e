using System;

namespace XConvert
{
    /// <summary>
    /// An error of XConvert.
    /// </summary>
    [Serializable]
    public class XConvertException : Exception
    {
    }
}
