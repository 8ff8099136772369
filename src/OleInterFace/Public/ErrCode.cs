/*
 * Result codes of ConnAddress; ReadErrCode turns each into its message.
 */
namespace OleInterFace.Public
{
    public enum ErrCode
    {
        正常,
        参数错误,
        端口占用,
        连接超时
    }
}
