// Stand-in for the RSG promise library (RSG.IPromise<T>, RSG.Promise<T>): a synchronous promise carrying a value.
using System;

namespace RSG
{
    public interface IPromise<T>
    {
        IPromise Then(Action<T> onResolved);
        IPromise Then(Func<T, IPromise> onResolved);
        IPromise Catch(Action<Exception> onRejected);
        void Done();
        void Done(Action<T> onResolved);
    }

    public class Promise<T> : IPromise<T>
    {
        private readonly Promise inner = new Promise();
        private T value;

        public void Resolve(T value)
        {
            // A second Resolve throws InvalidOperationException in this stub, where RSG throws its
            // PromiseStateException.
            inner.CheckPending();
            this.value = value;
            inner.Resolve();
        }

        public void Reject(Exception ex)
        {
            inner.Reject(ex);
        }

        public IPromise Then(Action<T> onResolved)
        {
            return inner.Then(() => onResolved(value));
        }

        public IPromise Then(Func<T, IPromise> onResolved)
        {
            return inner.Then(() => onResolved(value));
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            return inner.Catch(onRejected);
        }

        public void Done()
        {
            inner.Done();
        }

        public void Done(Action<T> onResolved)
        {
            Then(onResolved).Done();
        }

        public static IPromise<T> Resolved(T value)
        {
            Promise<T> promise = new Promise<T>();
            promise.Resolve(value);
            return promise;
        }

        public static IPromise<T> Rejected(Exception ex)
        {
            Promise<T> promise = new Promise<T>();
            promise.Reject(ex);
            return promise;
        }
    }
}
