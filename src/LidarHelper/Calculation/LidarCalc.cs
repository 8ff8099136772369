/*
 * Maps a connection result code to the message shown for it, with one case for each code that
 * ConnAddress returns.
 */
using OleInterFace.Public;

namespace LidarHelper.Calculation
{
    public static class LidarCalc
    {
        /// <summary>
        /// The message shown for an error code.
        /// </summary>
        public static string ReadErrCode(ErrCode code)
        {
            switch (code)
            {
                case ErrCode.正常:
                    return "Connected.";
                case ErrCode.参数错误:
                    return "The sensor's IP or port is not valid.";
                case ErrCode.端口占用:
                    return "The port can't be opened: another program may be using it.";
                case ErrCode.连接超时:
                    return "No data came from the sensor: check its IP, port and cable.";
                // A value without its own case, such as an int cast outside the enum, shows its
                // name or number.
                default:
                    return code.ToString();
            }
        }
    }
}
