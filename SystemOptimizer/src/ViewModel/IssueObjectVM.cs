/*
 * A view model for one object listed under an issue. It holds a checked flag and the object's
 * name, path, size and type as display text. Each of these setters stores the value and then
 * raises PropertyChanged, so bound views refresh. The object to delete is kept alongside, with no
 * change notification.
 */
using System;
using intfs;
using SystemOptimizer.Contracts;

namespace SystemOptimizer.ViewModel
{
    /// <summary>
    /// Representing an object in user issue.
    /// </summary>
    public class IssueObjectVM:GalaSoft.MvvmLight.ViewModelBase,
        ICanBeChecked
    {       
        private bool _isChecked;

        private string _objectName;

        private string _path;

        private string _size;

        private string _type;        

        /// <summary>
        /// Indicate whether the element is selected.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }

            set
            {
                _isChecked = value;
                // Every assignment raises the notification, even when the new value equals the old
                // one, because the setter does no equality check.
                RaisePropertyChanged(() => this.IsChecked);
            }
        }

        /// <summary>
        /// Full object name.
        /// </summary>
        public string ObjectName
        {
            get
            {
                return _objectName;
            }

            set
            {
                _objectName = value;
                RaisePropertyChanged(() => this.ObjectName);
            }
        }

        /// <summary>
        /// Object path.
        /// </summary>
        public string Path
        {
            get
            {
                return _path;
            }

            set
            {
                _path = value;
                RaisePropertyChanged(() => this.Path);
            }
        }

        /// <summary>
        /// Size of object.
        /// </summary>
        public string Size
        {
            get
            {
                return _size;
            }

            set
            {
                _size = value;
                // Size arrives as text already formatted by the caller. Nothing here parses it or
                // converts it from a byte count.
                RaisePropertyChanged(() => this.Size);
            }
        }

        /// <summary>
        /// Type of object.
        /// </summary>
        public string Type
        {
            get
            {
                return _type;
            }

            set
            {
                _type = value;
                // Type notifies like the other text properties. ObjectForDelete below is a plain
                // auto-property that raises nothing, so bindings to it won't refresh when it is
                // reassigned.
                RaisePropertyChanged(() => this.Type);
            }
        }

        /// <summary>
        /// Object for delete.
        /// </summary>
        public ObjectForDelete ObjectForDelete { get; set; }
    }
}
