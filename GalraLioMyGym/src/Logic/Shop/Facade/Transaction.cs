using System.Threading.Tasks;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
    /// <summary>
    /// Represents a shop transaction. Contains result of it after transaction flow completion.
    /// </summary>
    public class Transaction
    {
        /// <summary>
        /// Completes exactly once; calling either Complete method a second time throws, because
        /// SetResult does not allow a second result.
        /// </summary>
        private readonly TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

        /// <summary>
        /// Is transaction failed
        /// </summary>
        public bool IsFailed => !IsSuccessful;
        
        /// <summary>
        /// Is transaction successful
        /// </summary>
        public bool IsSuccessful => tcs.Task.Result;

        /// <summary>
        /// Wait for transaction flow completion and result availability
        /// </summary>
        public async Task Wait() => await tcs.Task;

        /// <summary>
        /// Complete transaction
        /// </summary>
        public void CompleteSuccessfuly() => tcs.SetResult(true);

        /// <summary>
        /// Complete transaction with error
        /// </summary>
        public void CompleteWithError() => tcs.SetResult(false);
    }
}
