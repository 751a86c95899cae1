using System.Collections;

namespace Foundation
{
    /// <summary>
    /// Coroutine Enumerator Object
    /// </summary>
    public class UnityTask : IEnumerator
    {
        /// <summary>
        /// True if this task had an Error
        /// </summary>
        public bool Error { get; set; }

        /// <summary>
        /// The Returned Message or Value of this Task
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or Sets the Result.
        /// Note a Task<T> will have a explicit Result for type safety
        /// </summary>
        public object ResultObject { get; set; }
       
        /// <summary>
        /// True if this task is complete.
        /// Exact Opposite of IsBusy
        /// </summary>
        public bool IsComplete
        {
            // Mirror of IsBusy; a fresh task is not busy, so it reads as complete at once.
            get { return !this.IsBusy; }
        }
      
        /// <summary>
        /// True if this is still busy
        /// </summary>
        public bool IsBusy
        {
            get { return this._isBusy; }
            set { this._isBusy = value; }
        }
        private bool _isBusy;

        /// <summary>
        /// This task has completed.
        /// </summary>
        public void Return()
        {
            // Every Return path clears IsBusy, which ends WaitForResponse.
            this.IsBusy = false;
        }

        /// <summary>
        /// This Task has completed and return a Result
        /// </summary>
        /// <param name="result"></param>
        public void Return(object result)
        {
            this.ResultObject = result;
            this.IsBusy = false;
        }

        /// <summary>
        /// This Task Returned with an Error and Message
        /// </summary>
        /// <param name="message"></param>
        public void ReturnError(string message)
        {
            this.Message = message;
            this.IsBusy = false;
            // Error is set while IsBusy is cleared; a waiter should check Error before reading
            // results.
            this.Error = true;
        }

        /// <summary>
        /// This Task Returned with an Error
        /// </summary>
        public void ReturnError()
        {
            this.IsBusy = false;
            this.Error = true;
        }

        /// <summary>
        /// A Coroutine
        /// </summary>
        /// <returns></returns>
        public IEnumerator WaitForResponse()
        {
            // Yields once per frame while the task is busy.
            while (this.IsBusy)
            {

                yield return 1;
            }
        }

        /// <summary>
        /// The Current Coroutine Value
        /// </summary>
        public object Current
        {
            // Each enumerator member starts a fresh WaitForResponse, so no iterator state is kept
            // between calls.
            get { return this.WaitForResponse().Current; }
        }

        /// <summary>
        /// Move to the next enumerator
        /// </summary>
        /// <returns></returns>
        public bool MoveNext()
        {
            // Returns true while busy, so a coroutine yielding this task waits until it is
            // returned.
            return this.WaitForResponse().MoveNext();
        }

        /// <summary>
        /// Rests the Coroutine
        /// </summary>
        public void Reset()
        {
            this.WaitForResponse().Reset();
        }

        /// <summary>
        /// Clears Up the Task
        /// </summary>
        public virtual void Clear()
        {
            this.IsBusy = false;
            this.Error = false;
            this.Message = string.Empty;
            this.ResultObject = null;
        }

        /// <summary>
        /// Gets the Result of this Task
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetResult<T>()
        {
            // Throws an invalid cast exception if the result is not of type T.
            return (T)this.ResultObject;
        }
    }

    /// <summary>
    /// Generic Implementation of Task
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class UnityTask<T> : UnityTask
    {
        public T Result
        {
            // Typed view of ResultObject; both share one stored value.
            get { return (T)this.ResultObject; }
            set { this.ResultObject = value; }
        }
    }
}
