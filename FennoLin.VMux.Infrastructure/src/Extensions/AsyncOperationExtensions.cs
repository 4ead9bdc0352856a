/*
 * Turns a WinRT IAsyncOperation into a Task. It completes a TaskCompletionSource from the
 * operation's Completed handler, passing on the result, the error code as the task's exception, or
 * cancellation.
 */
using System.Threading.Tasks;
using Windows.Foundation;

namespace FennoLin.VMux.Infrastructure.Extensions
{
	public static class AsyncOperationExtensions
	{
		public static Task<TResult> AsTask<TResult>(this IAsyncOperation<TResult> operation)
		{
			var taskCompletionSource = new TaskCompletionSource<TResult>();
			operation.Completed += (info, status) =>
			{
				switch (info.Status)
				{
					case AsyncStatus.Completed:
						taskCompletionSource.TrySetResult(operation.GetResults());
						break;
					case AsyncStatus.Error:
						// ErrorCode is an Exception, so it becomes the task's fault.
						taskCompletionSource.TrySetException(info.ErrorCode);
						break;
					case AsyncStatus.Canceled:
						taskCompletionSource.SetCanceled();
						break;
				}
			};

			return taskCompletionSource.Task;
		}
	}
}
