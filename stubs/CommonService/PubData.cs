// Stand-in for the host's CommonService framework, which can't be had here: the message the host shows.
namespace CommonService.PubData
{
    public class MsgInfo
    {
        public string Code { get; set; }
        public string Message { get; set; }
    }

    public static class ErrorMsg
    {
        public static MsgInfo E2001(string msg)
        {
            return new MsgInfo { Code = "2001", Message = msg };
        }
    }
}
