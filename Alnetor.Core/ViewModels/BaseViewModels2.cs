/*
 * View model that combines several IValidableModel2 models. It finds them by reflection among its
 * non-null properties and inside collections whose element type implements IValidableModel2.
 * GetModelList builds that list afresh on each call, and IsValid, Errors, HasChanged, Validate and
 * GetInvalidModelList all read from it. Models from collections are deduplicated by ModelName
 * against the property models and against each other. IsDirty follows the models'
 * ModelHasChangedListener events only after RegisterModelChangedListener has been called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Collections;
using MvvmCross.Platform;
using Newtonsoft.Json;
using Alnetor.Core.Services.Logging;
using Alnetor.Core.ViewModels.Validation.Validations;

namespace Alnetor.Core.ViewModels
{
    public class BaseViewModels2 : DialogsViewModelBase, IValidableModels2
    {
        /// <summary>
        /// All over no models is true, so a container without models is valid. Every read rebuilds
        /// the model list and evaluates each model again.
        /// </summary>
        public bool IsValid => GetModelList().All(p => p.IsValid); // ViewModel is valid if all models are valid

        public IEnumerable<TalbeZo.Vsla.Validations.Validations.Error> Errors => GetModelList().SelectMany(p => p.Errors); // Combine all errors from all models

        /// <summary>
        /// Any model's HasChanged counts. BaseViewModel2 sets that flag and does not clear it, so
        /// this stays true once any such model changes.
        /// </summary>
        public bool HasChanged => GetModelList().Any(p => p.HasChanged);

        private bool _isDirty;

        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                _isDirty = value;
                RaisePropertyChanged(() => IsDirty);
            }
        }

        public void RegisterModelChangedListener()
        {
            foreach (var validableModel in GetModelList())
            {
                // Each call attaches a new handler to each model listed at that moment. Models
                // that appear later are not covered until this is called again, and after two
                // calls each event sets IsDirty twice.
                validableModel.ModelHasChangedListener += (object sender, EventArgs args) =>
                {
                    IsDirty = true;
                };
            }
        }

        public bool ViewModelsValidationPropertyChanged { get; set; }

        /// <summary>
        /// Each model's Validate does its own work; for BaseViewModel2 that means enabling and
        /// checking its properties. The return value is then recomputed through IsValid, which
        /// rebuilds the list.
        /// </summary>
        public virtual bool Validate()
        {
            foreach (IValidableModel2 validableModel in GetModelList())
            {
                validableModel.Validate(); // call model validator for every model that implements this interface
            }
            // IsValid is computed and has no setter, so the view must be notified explicitly.
            OnPropertyChanged("IsValid");
            return IsValid;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            RaisePropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        private IEnumerable<PropertyInfo> GetValidableModelProperties()
        {
            // Properties whose value is null are left out, so a model that is assigned later
            // appears on the next call.
            return GetType().GetRuntimeProperties().Where(t => typeof(IValidableModel2).GetTypeInfo().IsAssignableFrom(t.PropertyType.GetTypeInfo()) && t.GetValue(this) != null);
        }

        /// <summary>
        /// As in BaseViewModel2, the first generic argument must itself implement IValidableModel2
        /// for a collection to match. Null is returned when no property matches, and an empty list
        /// when the scan throws.
        /// </summary>
        private List<IValidableModel2> GetValidatableMoodelsFromList()
        {
            try
            {
                // Get all collection properties whose items implement IValidableModel2
                List<PropertyInfo> listOfPropertyInfos = GetType().GetRuntimeProperties().Where(
                    a => ((a.PropertyType).GenericTypeArguments.Length != 0 
                    && (a.PropertyType).GenericTypeArguments[0].GetInterfaces().Contains(typeof(IValidableModel2))
                    )).ToList<PropertyInfo>();
                if (listOfPropertyInfos == null || listOfPropertyInfos.Count == 0)
                    return null;

                var resultProps = new List<IValidableModel2>();
                foreach (var propInfo in listOfPropertyInfos)
                {
                    // castaj u generic collection tipa
                    System.Collections.IEnumerable tempCollection = null;
                    try
                    {
                        tempCollection = propInfo.GetValue(this) as System.Collections.IEnumerable;
                    }
                    catch(Exception e)
                    {
                        // Logged and rethrown, then caught by the outer handler, so the method
                        // returns an empty list and GetModelList uses only the property models.
                        Mvx.Resolve<ILoggingService>().Error(e);
                        throw;
                    }

                    if (tempCollection != null)
                    {
                        foreach (var item in tempCollection)
                        {
                            // A null item is skipped.
                            var vi = item as IValidableModel2;
                            if (vi != null)
                                resultProps.Add(vi);
                        }
                    }
                }

                return resultProps;


            }
            catch (Exception)
            {
                // ignore
            }
            return new List<IValidableModel2>();
        }
        /// <summary>
        /// Here we get all ViewModel instance properties that implements IValidateableModel.
        /// But first we construct the list of those properties.
        /// </summary>
        /// <returns></returns>
        public List<IValidableModel2> GetModelList()
        {
            // Property models come first, in reflection order, and are kept even when their
            // ModelName is null or repeated.
            var resultList = GetValidableModelProperties().Select(p => p.GetValue(this) as IValidableModel2).ToList();
            var dynamicList = GetValidatableMoodelsFromList();

            var dynamicListFiltered = new List<IValidableModel2>();

            // A collection model is dropped if its ModelName is null or already used by a property
            // model or an earlier collection model. For example, property models A and B with
            // collection models B, C, C and one with a null name give A, B, C.
            if(dynamicList != null && dynamicList.Count > 0)
            {

  
                foreach(var validableModel in dynamicList)
                {
                    if(validableModel.ModelName != null)
                    {
                        bool found = false;
                        foreach(var existingModel in resultList)
                        {
                            if(existingModel.ModelName == validableModel.ModelName)
                            {
                                found = true;
                                break;
                            }
                        }
                        if(!found)
                        {
                            if(dynamicListFiltered.Any(a=>a.ModelName == validableModel.ModelName) == false)
                                dynamicListFiltered.Add(validableModel);
                        }

                    }

                }
            }
            resultList.AddRange(dynamicListFiltered);
            return resultList;
        }


        /// <summary>
        /// Each model's IsValid is recomputed here, on a freshly rebuilt list.
        /// </summary>
        public List<IValidableModel2> GetInvalidModelList()
        {
            return GetModelList().Where(p => !p.IsValid).ToList();
        }

    }
}
