/*
 * Base class for view models. It counts the views attached to it, owns a list of child view
 * models, and marshals work onto a WPF dispatcher. ViewModelEx calls ViewAttached and ViewDetached
 * as elements load and unload, and the counter turns those calls into FirstViewAttached and
 * LastViewDetached. Subclasses add children, which Load loads recursively, PerformTreeAction
 * visits and Dispose disposes along with the parent; after disposal the child list stays empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using DynamicPropertyObject = PRIRORA.UtilsLib.DynamicPropertyObject;

namespace PRIRORA.UIFramework
{
    public abstract class ViewModel : DynamicPropertyObject, IDisposable
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("ViewModel",
            SourceLevels.Information, !PRIRORA.UtilsLib.Platform.ProcessUtil.IsInDesignMode);

        private bool disposed = false;
        private int attachedViewCount;
        private readonly List<ViewModel> childViewModels = new List<ViewModel>();
        /// <summary>
        /// Captured from Application.Current at construction, so instances must be created while a
        /// WPF Application exists. Subclasses may supply another dispatcher by overriding
        /// Dispatcher.
        /// </summary>
        private readonly Dispatcher dispatcher = Application.Current.Dispatcher;

        protected ViewModel()
        {
        }

        /// <summary>
        /// Several elements can share one view model. With two views attached, detaching one leaves
        /// the count at 1, and only the second detach calls LastViewDetached.
        /// </summary>
        internal void ViewAttached(FrameworkElement view)
        {
            attachedViewCount++;
            if (attachedViewCount == 1)
            {
                FirstViewAttached();
            }
        }

        internal void ViewDetached(FrameworkElement view)
        {
            attachedViewCount--;
            if (attachedViewCount == 0)
            {
                LastViewDetached();
            }
        }

        protected virtual Dispatcher Dispatcher
        {
            get { return dispatcher; }
        }

        public virtual void FirstViewAttached()
        {
        }

        public virtual void LastViewDetached()
        {
        }

        /// <summary>
        /// Queued asynchronously at Render or DataBind priority, and the call returns at once.
        /// Exceptions from method are traced; they are rethrown on the dispatcher thread only when
        /// ProcessUtil.UnhandledExceptionsTerminateProcess is set, and swallowed otherwise.
        /// </summary>
        protected void UpdateUI(Action method, bool useRenderPriority = false)
        {
            Dispatcher.BeginInvoke(useRenderPriority ? DispatcherPriority.Render : DispatcherPriority.DataBind,
                (Action) (() =>
                {
                    try
                    {
                        method();
                    }
                    catch (Exception ex)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0,
                            $"UpdateUI: Exception in method provided was {ex}");

                        if (PRIRORA.UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess)
                        {
                            throw;
                        }
                    }
                }));
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Children are snapshotted and cleared under the lock, then disposed outside
                    // it, so a child's Dispose never runs while this list is locked. A failing
                    // child is logged and the rest are still disposed.
                    ViewModel[] childrenToDispose;
                    lock (childViewModels)
                    {
                        childrenToDispose = childViewModels.ToArray();
                        childViewModels.Clear();
                    }

                    foreach (ViewModel child in childrenToDispose)
                    {
                        try
                        {
                            child.Dispose();
                        }
                        catch (Exception ex)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, "Error disposing of child: {0}", ex.Message);
                        }
                    }
                }

                // Set even when disposing is false. From then on, Children returns nothing and
                // AddChildren and RemoveChild return false.
                disposed = true;
            }
        }

        public virtual void Load()
        {
            LoadChildren();
        }

        private void LoadChildren()
        {
            foreach (ViewModel child in Children)
            {
                child.Load();
            }
        }

        protected IEnumerable<ViewModel> Children
        {
            get
            {
                if (disposed)
                {
                    return Enumerable.Empty<ViewModel>();
                }

                lock (childViewModels)
                {
                    return childViewModels;
                }
            }
        }

        protected bool AddChildren(System.Collections.Generic.IEnumerable<ViewModel> children)
        {
            return AddChildren(children.ToArray());
        }

        protected bool AddChildren(params ViewModel[] children)
        {
            lock (childViewModels)
            {
                if (disposed)
                {
                    return false;
                }

                // Any child already in the list aborts the whole call with ArgumentException
                // before anything is added.
                foreach (ViewModel exitingChild in children.Where(childViewModels.Contains))
                {
                    throw new ArgumentException($"Child \"{exitingChild}\" is already registered", "children");
                }

                childViewModels.AddRange(children);
            }

            // AddedChild runs after the lock is released, in array order, once all the children
            // are in the list.
            foreach (ViewModel child in children)
            {
                AddedChild(child);
            }

            return true;
        }

        protected virtual void AddedChild(ViewModel child)
        {
        }

        /// <summary>
        /// Returns false when the object is disposed or when child is not registered.
        /// </summary>
        protected bool RemoveChild(ViewModel child)
        {
            lock (childViewModels)
            {
                if (disposed)
                {
                    return false;
                }

                return childViewModels.Remove(child);
            }
        }

        protected virtual void RemovedChild(ViewModel child)
        {
        }

        /// <summary>
        /// Depth-first, parent before children: the action runs on every node in the subtree that
        /// is a TNode, including this one.
        /// </summary>
        public void PerformTreeAction<TNode>(Action<TNode> action) where TNode : class
        {
            if (this is TNode node)
            {
                action(node);
            }

            foreach (ViewModel child in Children)
            {
                child.PerformTreeAction(action);
            }
        }
    }
}
