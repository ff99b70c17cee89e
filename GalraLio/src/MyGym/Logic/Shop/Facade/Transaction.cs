/*
 * Carries a purchase's one-time outcome. Wait awaits completion, and IsSuccessful blocks until a
 * result is set. Completing twice throws, because the result can be set only once.
 */
using System.Threading.Tasks;

namespace GalraLio.MyGym.Logic.Shop.Facade
{
    public class Transaction
    {
        TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

        public bool IsFailed =>
            !IsSuccessful;
        
        public bool IsSuccessful =>
            tcs.Task.Result;

        public async Task Wait()
        {
            await tcs.Task;
        }
        
        public void CompleteSuccessfuly()
        {
            tcs.SetResult(true);
        }

        public void CompleteWithError()
        {
            tcs.SetResult(false);
        }
    }
}
