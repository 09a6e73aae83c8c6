using System;

namespace Usuals.EventTools
{
    /// <summary>
    /// Event data that carries the object which was added or finished.
    /// </summary>
    public class AddedEventArgs<T> : EventArgs
    {
        public AddedEventArgs(T _object_added)
        {
            ObjectAdded = _object_added;
        }

        public T ObjectAdded { get; }
    }
}
