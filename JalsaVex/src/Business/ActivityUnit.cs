/*
 * Wraps a UnitOfActivity so a list can show and toggle its selection: the copy constructor takes
 * over the unit's fields, and IsSelected tells bound views when it changes.
 */
using System.ComponentModel;
using JalsaVexModel;

namespace JalsaVex.Business
{
    public class ActivityUnit : UnitOfActivity, INotifyPropertyChanged
    {
        private bool _isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                // Raised on every set, even when the value is the same, so a bound check box is
                // told each time.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        public ActivityUnit() : base() { }

        /// <summary>
        /// Copies field by field from the given unit; a null unit throws before any field is
        /// copied.
        /// </summary>
        public ActivityUnit(UnitOfActivity activity) : base()
        {
            this.Activities = activity.Activities;
            this.Address = activity.Address;
            this.Agreement = activity.Agreement;
            this.AuditedAt = activity.AuditedAt;
            this.City = activity.City;
            this.Evaluation = activity.Evaluation;
            this.ExtractionDate = activity.ExtractionDate;
            this.Name = activity.Name;
            this.PostalCode = activity.PostalCode;
            this.Type = activity.Type;
            this.UACode = activity.UACode;
        }
    }
}
