/*
 * Defines how a caller sends an action with string data by POST or GET and gets back a typed
 * result.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace rentaLix.ServiceConfiguration
{
	public interface IWebService
	{
		Task<WebServiceResult<T>> PostAsync<T>(string action, string objectdata);
		Task<WebServiceResult<T>> GetAsync<T>(string action, string objectdata);
	}

	public interface IWebServiceResult
	{
		int ErrorCode { get; set; }
		string ErrorMessage { get; set; }
		/// <summary>
		/// There is no setter here, so each implementation decides what counts as success.
		/// </summary>
		bool IsSuccess { get; }
	}
	public interface IWebServiceResult<TData> : IWebServiceResult
	{
		TData Data { get; set; }
	}
}
