/*
 * Base for models that raise PropertyChanged: with a SynchronizationContext the event is posted
 * asynchronously to that context, otherwise it is raised at once on the calling thread. Subclasses
 * raise it through the OnPropertyChanged delegate set by the constructor.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Windows;

namespace XSpliteS.Model
{
    /// <summary>
    /// 模型基类
    /// </summary>
    public abstract class ModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Set only by the context constructor and null otherwise.
        /// </summary>
        private SynchronizationContext context;
        
        //通知属性改变事件
        public event PropertyChangedEventHandler PropertyChanged;
        //通知属性改变方法
        protected Action<string> OnPropertyChanged;
        
        public ModelBase(SynchronizationContext _context)
        {
            context = _context;
            this.OnPropertyChanged = (propertyName) =>
            {
                // Copying the handler to a local keeps a concurrent unsubscribe from nulling it
                // between check and call.
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    // The property name travels as Post's state argument and is cast back inside
                    // the callback.
                    context.Post((t) =>
                    {
                        handler(this, new PropertyChangedEventArgs((string)t));
                    }, propertyName);
                }
            };
        }
        /// <summary>
        /// Handlers run synchronously on whichever thread invokes OnPropertyChanged.
        /// </summary>
        public ModelBase()
        {
            this.OnPropertyChanged = (propertyName) =>
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            };
        }
    }
}
