// Stand-in for the RSG promise library (RSG.IPromise, RSG.Promise): synchronous promises, callbacks run when the promise settles.
using System;
using System.Collections.Generic;

namespace RSG
{
    internal enum PromiseState
    {
        Pending,
        Resolved,
        Rejected
    }

    public interface IPromise
    {
        IPromise Then(Action onResolved);
        IPromise Then(Func<IPromise> onResolved);
        IPromise Catch(Action<Exception> onRejected);
        void Done();
        void Done(Action onResolved);
    }

    public class Promise : IPromise
    {
        private Exception rejection;
        private List<Action> resolveHandlers = new List<Action>();
        private List<Action<Exception>> rejectHandlers = new List<Action<Exception>>();

        internal PromiseState State { get; private set; }

        public void Resolve()
        {
            // Settling a promise twice throws InvalidOperationException in this stub, whereas RSG
            // throws its own PromiseStateException.
            CheckPending();
            State = PromiseState.Resolved;
            List<Action> handlers = resolveHandlers;
            ClearHandlers();
            foreach (Action handler in handlers)
            {
                handler();
            }
        }

        public void Reject(Exception ex)
        {
            CheckPending();
            State = PromiseState.Rejected;
            rejection = ex;
            List<Action<Exception>> handlers = rejectHandlers;
            ClearHandlers();
            foreach (Action<Exception> handler in handlers)
            {
                handler(ex);
            }
        }

        public IPromise Then(Action onResolved)
        {
            Promise result = new Promise();
            Subscribe(() =>
            {
                try
                {
                    onResolved();
                }
                catch (Exception ex)
                {
                    result.Reject(ex);
                    return;
                }
                result.Resolve();
            }, result.Reject);
            return result;
        }

        public IPromise Then(Func<IPromise> onResolved)
        {
            Promise result = new Promise();
            Subscribe(() =>
            {
                IPromise next;
                try
                {
                    next = onResolved();
                }
                catch (Exception ex)
                {
                    result.Reject(ex);
                    return;
                }
                if (next == null)
                {
                    result.Resolve();
                }
                else
                {
                    next.Then(result.Resolve).Catch(result.Reject);
                }
            }, result.Reject);
            return result;
        }

        // The returned promise resolves when this one resolves, or once the handler has dealt with a rejection.
        public IPromise Catch(Action<Exception> onRejected)
        {
            Promise result = new Promise();
            Subscribe(result.Resolve, ex =>
            {
                try
                {
                    onRejected(ex);
                }
                catch (Exception thrown)
                {
                    result.Reject(thrown);
                    return;
                }
                result.Resolve();
            });
            return result;
        }

        // Ends a chain; a rejection that nothing handled is written to the console.
        public void Done()
        {
            // A rejection that nothing handled only goes to the console here, whereas RSG's Done
            // raises the static Promise.UnhandledException event.
            Subscribe(() => { }, ex => Console.Error.WriteLine("Unhandled promise rejection: " + ex));
        }

        public void Done(Action onResolved)
        {
            Then(onResolved).Done();
        }

        public static IPromise Resolved()
        {
            Promise promise = new Promise();
            promise.Resolve();
            return promise;
        }

        public static IPromise Rejected(Exception ex)
        {
            Promise promise = new Promise();
            promise.Reject(ex);
            return promise;
        }

        // Resolves when every promise has resolved; rejects with the first rejection.
        public static IPromise All(params IPromise[] promises)
        {
            Promise result = new Promise();
            int remaining = promises.Length;
            if (remaining == 0)
            {
                result.Resolve();
                return result;
            }
            foreach (IPromise promise in promises)
            {
                promise.Then(() =>
                {
                    remaining--;
                    if (remaining == 0 && result.State == PromiseState.Pending)
                    {
                        result.Resolve();
                    }
                }).Catch(ex =>
                {
                    if (result.State == PromiseState.Pending)
                    {
                        result.Reject(ex);
                    }
                });
            }
            return result;
        }

        private void Subscribe(Action onResolved, Action<Exception> onRejected)
        {
            if (State == PromiseState.Resolved)
            {
                onResolved();
            }
            else if (State == PromiseState.Rejected)
            {
                onRejected(rejection);
            }
            else
            {
                resolveHandlers.Add(onResolved);
                rejectHandlers.Add(onRejected);
            }
        }

        internal void CheckPending()
        {
            if (State != PromiseState.Pending)
            {
                throw new InvalidOperationException("The promise is already " + State.ToString().ToLowerInvariant() + ".");
            }
        }

        private void ClearHandlers()
        {
            resolveHandlers = new List<Action>();
            rejectHandlers = new List<Action<Exception>>();
        }
    }
}
