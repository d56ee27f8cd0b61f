/*
 * Holds a web call's outcome: an error code, its message and, in the generic form, typed data;
 * success means the code is zero.
 */
namespace rentaLix.ServiceConfiguration

{
    public class WebServiceResult : IWebServiceResult
    {
        public int ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public bool IsSuccess
        {
            get
            {
                // A new instance has code zero, so it reads as success until a nonzero code is
                // set.
                if (ErrorCode == 0)
                    return true;
                else
                    return false;

            }
        }
    }

    public class WebServiceResult<TData> : WebServiceResult, IWebServiceResult<TData>, IWebServiceResult
    {
        public TData Data { get; set; }
    }
}
