// Stand-in for SolmeTix.Presentation, the maker's binding library, which can't be had here: the
// frame and controller contracts that SolmeTix.Extended.Core calls, and nothing more.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SolmeTix.Presentation
{
    public interface IFrame
    {
    }

    public interface IBindingContext
    {
    }

    public interface ITextFrame : IFrame
    {
    }

    /// <summary>
    /// Marks a controller that the platform binds to a frame before any other controller.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RunsBeforeAllAttribute : Attribute
    {
    }

    /// <summary>
    /// Controls one frame: the host binds it through Attach and unbinds it through Detach.
    /// </summary>
    public abstract class FrameController<T>
    {
        readonly List<Action> _unsubscriptions = new List<Action>();

        public T Frame { get; private set; }

        public void Attach(T frame)
        {
            Frame = frame;
            Bind();
        }

        public void Detach() => Unbind();

        protected virtual void Bind()
        {
        }

        /// <summary>
        /// Undoes every SubscribeOnPropertyChanged and lets the frame go.
        /// </summary>
        protected virtual void Unbind()
        {
            _unsubscriptions.ForEach(unsubscribe => unsubscribe());
            _unsubscriptions.Clear();
            Frame = default(T);
        }

        /// <summary>
        /// Calls handler each time source raises PropertyChanged for propertyName, until Unbind.
        /// </summary>
        protected void SubscribeOnPropertyChanged(INotifyPropertyChanged source, string propertyName, Action handler)
        {
            PropertyChangedEventHandler onChanged = (sender, args) =>
            {
                if (args.PropertyName == propertyName)
                    handler();
            };
            source.PropertyChanged += onChanged;
            _unsubscriptions.Add(() => source.PropertyChanged -= onChanged);
        }
    }

    /// <summary>
    /// A frame controller for a frame that a view of type VIEW shows.
    /// </summary>
    public abstract class BindingController<VIEW, FRAME> : FrameController<FRAME>
        where VIEW : class
    {
    }
}
