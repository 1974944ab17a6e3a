/*
 * Builds a linked chain of steps, where each node holds a start action, a results dictionary and a
 * continuation. Then links a new node after the current one and makes the current node's
 * continuation start it, and Run walks back to the head and starts it. A step ends by calling
 * Complete, which merges its results and then, on the main thread, hands the accumulated
 * dictionary to the continuation, so results flow from node to node. Nodes made by Continue carry
 * a parent, and ThenReturnToParent or CompleteAndReturnToParent completes that parent with the
 * child's results. Show, GoBack and their variants put this node into the navigation bundle of the
 * screen being opened or returned to.
 */
using System;
using System.Collections.Generic;
using SolmeTix.SystemExtentions;

namespace SolmeTix.Extended.Core
{
    [Serializable]
    public class DataAwaiter
    {
        /// <summary>
        /// Bundle key the navigation methods use unless another awaiterKey is passed.
        /// </summary>
        public const string DefaultAwaiterKey = "@DataAwaiter";

        /// <summary>
        /// Runs after Complete with the node's accumulated results. Then sets it to StartNext and
        /// ThenReturnToParent sets it to the parent hand-off; on a last node it stays null, so
        /// Complete does nothing further there.
        /// </summary>
        Action<ExtendedPageVM, DataAwaiter, Dictionary<string, object>> _continuation;
        Dictionary<string, object> _results;
        Action<ExtendedPageVM, DataAwaiter> _start;

        /// <summary>
        /// Only Run reads _previous, to find the head, and _next is the node StartNext hands
        /// results to. _parent is set through Continue and copied to every node made by Then with
        /// an action.
        /// </summary>
        DataAwaiter _previous;
        DataAwaiter _next;
        DataAwaiter _parent;

        /// <summary>
        /// What a ThenShow step shows with, kept on its node so the step captures nothing.
        /// </summary>
        NavigationManagerType _managerType;
        NavParams _navParameters;

        /// <summary>
        /// Not serialized, so a serialized copy of the chain loses it; later steps get their page
        /// from the pageVM passed to Complete instead.
        /// </summary>
        [NonSerialized]
        ExtendedPageVM _pageVM;

        public static DataAwaiter Init(ExtendedPageVM pageVM, Action<ExtendedPageVM, DataAwaiter> start)
        {
            return new DataAwaiter(pageVM, null, start);
        }

        /// <summary>
        /// Seeds the head before any step runs, so the first step can read the data through
        /// GetElement.
        /// </summary>
        public static DataAwaiter Init(ExtendedPageVM pageVM, Dictionary<string, object> data, Action<ExtendedPageVM, DataAwaiter> start)
        {
            var awaiter = new DataAwaiter(pageVM, parent: null, start: start);
            awaiter.SaveResults(data);

            return awaiter;
        }

        /// <summary>
        /// Starts a child chain under parent and copies the parent's current results into it. The
        /// child's results reach the parent only through ThenReturnToParent or
        /// CompleteAndReturnToParent.
        /// </summary>
        public static DataAwaiter Continue(ExtendedPageVM pageVM, DataAwaiter parent, Action<ExtendedPageVM, DataAwaiter> start)
        {
            var awaiter = new DataAwaiter(pageVM, parent: parent, start: start);
            awaiter.SaveResults(parent._results);

            return awaiter;
        }

        DataAwaiter(ExtendedPageVM pageVM, DataAwaiter parent, Action<ExtendedPageVM, DataAwaiter> start)
        {
            _parent = parent;
            _pageVM = pageVM;
            _start = start;
        }

        /// <summary>
        /// Value-only node used by Then(values). It has no start action, page or parent, and its
        /// results dictionary is the caller's own instance, so later merges write into it.
        /// </summary>
        DataAwaiter(Dictionary<string, object> values)
        {
            _results = values;
        }

        /// <summary>
        /// Bound to the node whose continuation it is. It merges that node's accumulated results
        /// into _next and starts _next on the main thread with the page passed to Complete; a node
        /// from Then(values) has no start action, so Start does nothing for it.
        /// </summary>
        void StartNext(ExtendedPageVM pageVM, DataAwaiter awaiter, Dictionary<string, object> results)
        {
            var next = _next;
            next.SaveResults(results);

            Dispatcher.RunOnMainThread(() => next.Start(pageVM));
        }

        void Start(ExtendedPageVM pageVM)
        {
            _start?.Invoke(pageVM, this);
        }

        /// <summary>
        /// Ignores null or empty input. While _results is still null, the incoming entries are
        /// copied into a new dictionary so the caller's instance is not shared, and then they are
        /// merged through AddRange.
        /// </summary>
        void SaveResults(Dictionary<string, object> results)
        {
            if (results.IsNullOrEmpty()) return;

            _results = _results ?? new Dictionary<string, object>(results);
            _results.AddRange(results);
        }

        /// <summary>
        /// The new node stores no page and receives one from Complete. The new node is returned so
        /// calls chain, and Run can be called on any node of the chain.
        /// </summary>
        public DataAwaiter Then(Action<ExtendedPageVM, DataAwaiter> next)
        {
            return Then(new DataAwaiter(null, _parent, next));
        }

        public DataAwaiter Then(Dictionary<string, object> values)
        {
            return Then(new DataAwaiter(values));
        }

        /// <summary>
        /// Links both directions and makes this node's completion start next. Calling Then twice on
        /// one node replaces the earlier link.
        /// </summary>
        DataAwaiter Then(DataAwaiter next)
        {
            next._previous = this;
            _next = next;

            WithContinuation(StartNext);

            return next;
        }

        /// <summary>
        /// This node's completion merges its results into the parent and completes the parent,
        /// which runs the parent's own continuation. It needs a chain started by Continue, because
        /// Init leaves _parent null.
        /// </summary>
        public DataAwaiter ThenReturnToParent()
        {
            return WithContinuation((frame, awaiter, results) => 
            {
                var parent = this._parent;
                parent.SaveResults(results);
                parent.Complete(frame);
            });
        }

        DataAwaiter WithContinuation(Action<ExtendedPageVM, DataAwaiter, Dictionary<string, object>> continuation)
        {
            _continuation = continuation;

            return this;
        }

        /// <summary>
        /// Walks _previous links back to the head, clearing each one, then starts the head with its
        /// stored page. Since the links are cleared, a second Run from any node starts that node
        /// itself.
        /// </summary>
        public void Run()
        {
            var first = this;
            while (first._previous != null)
            {
                var temp = first._previous;
                first._previous = null;
                first = temp;
            }

            first.Start(first._pageVM);
        }

        /// <summary>
        /// Passes the whole accumulated dictionary to the continuation, not only the new entries,
        /// so each next step sees everything gathered so far.
        /// </summary>
        void Complete(ExtendedPageVM pageVM, Dictionary<string, object> results)
        {
            if (!results.IsNullOrEmpty())
            {
                SaveResults(results);
            }

            Dispatcher.RunOnMainThread(() => _continuation?.Invoke(pageVM, this, _results));
        }

        /// <summary>
        /// Wraps one key and value in a dictionary and completes with it.
        /// </summary>
        public void Complete(ExtendedPageVM pageVM, string key, object result)
        {
            Complete(pageVM, new Dictionary<string, object> { [key] = result });
        }

        public void Complete(ExtendedPageVM pageVM)
        {
            Complete(pageVM, null);
        }

        /// <summary>
        /// The lookup runs on _results, which stays null until results are saved or SetElement
        /// runs.
        /// </summary>
        public object GetElement(string key)
        {
            return _results.GetOrDefault(key);
        }

        /// <summary>
        /// If the lookup yields null and T is a non-nullable value type, the unboxing cast throws;
        /// a stored value of another type throws InvalidCastException.
        /// </summary>
        public T GetElement<T>(string key)
        {
            return (T)_results.GetOrDefault(key);
        }

        public void SetElement(string key, object value)
        {
            if (_results == null)
            {
                _results = new Dictionary<string, object>();
            }

            _results[key] = value;
        }

        /// <summary>
        /// For reference types the callback changes the stored instance in place, and the same
        /// reference is written back.
        /// </summary>
        public void UpdateElement<T>(string key, Action<T> updateElement) where T : class
        {
            var element = (T)GetElement(key);
            updateElement(element);
            SetElement(key, element);
        }

        /// <summary>
        /// Value types come out as a copy, so the callback returns the new value, which replaces
        /// the stored one; for example, an int 3 with x =&gt; x + 1 leaves 4 under the key.
        /// </summary>
        public void UpdateElement<T>(string key, Func<T, T> updateElement) where T : struct
        {
            var element = (T)GetElement(key);
            SetElement(key, updateElement(element));
        }

        /// <summary>
        /// Unlike ThenReturnToParent, this acts now and skips this node's own continuation, merging
        /// its results into the parent and completing the parent on the main thread.
        /// </summary>
        public void CompleteAndReturnToParent(ExtendedPageVM frame)
        {
            Dispatcher.RunOnMainThread(() =>
            {
                var parent = _parent;
                parent.SaveResults(_results);
                parent.Complete(frame);
            });
        }

        /// <summary>
        /// Appends a step that, once started, opens VM through either the global manager or the
        /// page's own manager, with the new node stored in VM's bundle.
        /// </summary>
        public DataAwaiter ThenShow<VM>(NavigationManagerType managerType, NavParams navParameters = NavParams.AddToBackStack) where VM : ExtendedPageVM, new()
        {
            var next = Then((ExtendedPageVM frame, DataAwaiter dataAwaiter) =>
            {
                var manager = dataAwaiter._managerType == NavigationManagerType.Global ? frame.GlobalNavigationManager : frame.NavigationManager;
                dataAwaiter.Show<VM>(manager, dataAwaiter._navParameters);
            });

            next._managerType = managerType;
            next._navParameters = navParameters;

            return next;
        }

        /// <summary>
        /// Each navigation method writes this awaiter into the bundle under awaiterKey before
        /// calling inflateBundle, so inflateBundle can add data, but writing the same key replaces
        /// the awaiter.
        /// </summary>
        public void GoBackToRoot(INavigationManager manager, Action<IPageVMBundle> inflateBundle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null, string awaiterKey = DefaultAwaiterKey)
        {
            manager.GoBackToRoot(bundle =>
            {
                SerializationHelper.SetAwaiter(bundle, this, awaiterKey);
                inflateBundle?.Invoke(bundle);
            }, completion);
        }

        public void GoBackToRoot<VM>(INavigationManager manager, Action<IPageVMBundle> inflateBundle = null, Action<VM, IPageVMBundle> completion = null, string awaiterKey = DefaultAwaiterKey) where VM : ExtendedPageVM
        {
            manager.GoBackToRoot<VM>(bundle =>
            {
                SerializationHelper.SetAwaiter(bundle, this, awaiterKey);
                inflateBundle?.Invoke(bundle);
            }, completion);
        }

        public void GoBack<VM>(INavigationManager manager, Action<IPageVMBundle> inflateBundle = null, Action<VM, IPageVMBundle> completion = null, string awaiterKey = DefaultAwaiterKey) where VM : ExtendedPageVM
        {
            manager.GoBack<VM>(bundle =>
            {
                SerializationHelper.SetAwaiter(bundle, this, awaiterKey);
                inflateBundle?.Invoke(bundle);
            }, completion);
        }

        public void GoBack(INavigationManager manager, Action<IPageVMBundle> inflateBundle = null, Action<ExtendedPageVM, IPageVMBundle> completion = null, string awaiterKey = DefaultAwaiterKey)
        {
            manager.GoBack(bundle =>
            {
                SerializationHelper.SetAwaiter(bundle, this, awaiterKey);
                inflateBundle?.Invoke(bundle);
            }, completion);
        }

        public void GoBackTo<VM>(INavigationManager manager, Action<IPageVMBundle> inflateBundle = null, Action<VM, IPageVMBundle> completion = null, string awaiterKey = DefaultAwaiterKey) where VM : ExtendedPageVM
        {
            manager.GoBackTo<VM>(null, bundle =>
            {
                SerializationHelper.SetAwaiter(bundle, this, awaiterKey);
                inflateBundle?.Invoke(bundle);
            }, completion);
        }

        /// <summary>
        /// Always adds to the back stack, with no transition and no completion. The value is
        /// written after the awaiter, so a key equal to awaiterKey replaces it.
        /// </summary>
        public void Show<VM, VALUE>(INavigationManager manager, string key, VALUE value, string awaiterKey = DefaultAwaiterKey) where VM : ExtendedPageVM, new()
        {
            manager.ShowView<VM>(NavParams.AddToBackStack, null, bundle =>
            {
                SerializationHelper.SetAwaiter(bundle, this, awaiterKey);
                bundle.Set(key, value);
            }, null);
        }

        public void Show<VM>(INavigationManager manager, NavParams navParameters = NavParams.AddToBackStack, TransitionStyle transitionStyle = null, Action<IPageVMBundle> inflateBundle = null, Action<VM, IPageVMBundle> completion = null, string awaiterKey = DefaultAwaiterKey) where VM : ExtendedPageVM, new()
        {
            manager.ShowView<VM>(navParameters, transitionStyle, bundle =>
            {
                SerializationHelper.SetAwaiter(bundle, this, awaiterKey);
                inflateBundle?.Invoke(bundle);
            }, completion);
        }
    }
}
