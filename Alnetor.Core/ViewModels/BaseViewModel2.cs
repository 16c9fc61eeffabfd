/*
 * Base view model that validates itself by using reflection to find its IValidableProperty2
 * members and the values of items in collections whose element type implements IValidatableItem.
 * IsValid and Errors are recomputed from that discovered list on every read. Validate switches
 * every property on and validates it before it reports the combined result. After
 * RegisterValidationPropertyChangeListener has run, any property change sets IsDirty and
 * HasChanged, raises ModelHasChangedListener and relays IsValid and Errors notifications to the
 * view model's own subscribers. BaseViewModels2 uses ModelName, which subclasses supply, to tell
 * models apart when it merges them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using TalbeZo.Forms.Validation;
using TalbeZo.Vsla.Validations.Validations;
using Error = TalbeZo.Vsla.Validations.Validations.Error;
using System.Reflection;
using System.Collections;
using System.Globalization;
using System.Runtime.CompilerServices;
using MvvmCross.Platform;
using Alnetor.Core.Services.Logging;
using Alnetor.Core.ViewModels.Validation.Validations;

namespace Alnetor.Core.ViewModels
{
    public abstract class BaseViewModel2 : DialogsViewModelBase, IValidableModel2
    {
        public abstract string ModelName { get; set; }    
    
        /// <summary>
        /// Newtonsoft.Json skips this when serializing. All over an empty list is true, so a model
        /// with no validable properties counts as valid.
        /// </summary>
        [JsonIgnore]
        public bool IsValid
        {
            get
            {
                try
                {
                    return GetValidableProperties().All(p => p.IsValid); // ViewModel is valid if all properties are valid
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        [JsonIgnore]
        public IEnumerable<Error> Errors
        {
            get
            {
                // The property list is rebuilt by reflection on every read, so the errors follow
                // current property values and collection contents.
                return GetValidableProperties().SelectMany(p => p.Errors); // Combine all errors from all properties
            }
        }

        [JsonIgnore]
        public bool HasChanged { get; private set; }

        public virtual bool Validate()
        {
            // A property with CanValidate off is switched on first, so every property reports its
            // errors after this call.
            foreach (IValidableProperty2 validatableProperty in GetValidableProperties())
            {
                if (!validatableProperty.CanValidate)
                {
                    validatableProperty.CanValidate = true;
                }
                validatableProperty.Validate();
            }
            // IsValid is computed and has no setter, so bindings must be notified explicitly.
            OnPropertyChanged("IsValid");
            return IsValid;
        }

        public event EventHandler ModelHasChangedListener;

        private bool _isDirty;
        /// <summary>
        /// The setter notifies on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                _isDirty = value;
                RaisePropertyChanged(() => IsDirty);
            }
        }

        /// <summary>
        /// Here we register change listener. 
        /// </summary>
        public virtual void RegisterValidationPropertyChangeListener()
        {
            // Place any OnPropertyChanged event suscribing here
            foreach (IValidableProperty2 validableProperty in GetValidableProperties())
            {
                // Removing before adding leaves exactly one subscription per property when this
                // runs more than once, for example after new collection items appear.
                validableProperty.PropertyChanged -= ValidationPropertyChanged;
                validableProperty.PropertyChanged += ValidationPropertyChanged;
            }
        }

        /// <summary>
        /// This is our radar that detects change ussually when TextBox is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ValidationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Fires for every notification, whatever the property name. BaseViewModels2 subscribes
            // to it to set its own IsDirty.
            ModelHasChangedListener?.Invoke(this, e);
            IsDirty = true;
            if(!HasChanged)
            {
                HasChanged = true;
            }
            // Relays the property's IsValid and Errors notifications under the same names, so
            // bindings on this view model's aggregate properties refresh.
            if (e.PropertyName == "IsValid")
            {
                OnPropertyChanged("IsValid");
            }
            else if (e.PropertyName == "Errors")
            {
                OnPropertyChanged("Errors");
            }

        }

        /// <summary>
        /// Built once per instance with the culture that is current at construction.
        /// </summary>
        protected IValidator Validator = new ValidatorFactory().Create(CultureInfo.CurrentCulture);

        /// <summary>
        /// Here we call change event to the publishers
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // When called with no argument, CallerMemberName fills in the calling member's name,
            // so a property setter can call OnPropertyChanged() bare.
            RaisePropertyChanged(new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Takes the non-null property values typed as IValidableProperty2, then appends the Value
        /// of every item in matching collection properties. Reflection runs on each call, so each
        /// caller sees the current set.
        /// </summary>
        public List<IValidableProperty2> GetValidableProperties()
        {
            // Get all properties that implement IValidableProperty interface
            var list = GetType().GetRuntimeProperties().Where(t => typeof(IValidableProperty2).GetTypeInfo().IsAssignableFrom(t.PropertyType.GetTypeInfo()) && t.GetValue(this) != null)
                         .Select(p => p.GetValue(this) as IValidableProperty2).ToList();
            var list2 = GetValidatablePropertiesFromList();
            // Null means that no collection property matched.
            if (list2 != null)
                list.AddRange(list2.ToArray());
            return list;
      }

        /// <summary>
        /// A property matches by its first generic type argument, which must itself implement
        /// IValidatableItem. A collection declared with the interface as its argument does not
        /// match, because GetInterfaces does not list the type itself.
        /// </summary>
        private List<IValidableProperty2> GetValidatablePropertiesFromList()
        {
            try
            {
                // Get all collection properties whose items implement IValidatableItem
                var listOfPropertyInfos = GetType().GetRuntimeProperties().Where(
                                a => (a.PropertyType).GenericTypeArguments.Length != 0
                                && (a.PropertyType).GenericTypeArguments[0].GetInterfaces().Contains(typeof(DatasetManipulation.Contents.ArbitraryScreens.IValidatableItem))
                    ).ToList();
                // Returns null here, but an empty list when matching collections are empty or the
                // scan throws.
                if (listOfPropertyInfos == null || listOfPropertyInfos.Count == 0)
                    return null;

                var resultProps = new List<IValidableProperty2>();
                foreach (var propInfo in listOfPropertyInfos)
                {
                    // castaj u generic collection tipa
                    System.Collections.IEnumerable tempCollection = null;
                    try
                    {
                        tempCollection = propInfo.GetValue(this) as IEnumerable;
                    }
                    catch (Exception e)
                    {
                        // A failing getter is logged and rethrown. The outer handler then catches
                        // it, and the method returns an empty list, so no collection's items are
                        // returned.
                        Mvx.Resolve<ILoggingService>().Error(e);
                        throw;
                    }

                    if (tempCollection != null)
                    {
                        foreach (var item in tempCollection)
                        {
                            var vi = item as Alnetor.Core.ViewModels.DatasetManipulation.Contents.ArbitraryScreens.IValidatableItem;
                            // Adds the item's Value, an IValidableProperty2, not the item itself.
                            resultProps.Add(vi.Value);
                        }
                    }
                }

                return resultProps;
            }
            catch (Exception)
            {
            }

            return new List<IValidableProperty2>();
        }

    }
}
