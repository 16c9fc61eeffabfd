/*
 * View model for one screen field that exposes a ModelName property, raising a change notification
 * on each set. The constructor takes a screen field but stores nothing from it, so every other
 * value keeps its default.
 */
using MvvmCross.Platform;
using Alnetor.Core.Database.Models.ScreenDefinitions;
using Alnetor.Core.Extensions;
using Alnetor.Core.Helpers;
using Alnetor.Core.Services.Json;
using Alnetor.Core.ViewModels.Validation.Validations;
using System.Collections.Generic;

namespace Alnetor.Core.ViewModels.DatasetManipulation.Contents.ArbitraryScreens
{
    public class ScreenDataFieldHolder : BaseViewModel2
	{
		// Fields
	    private string _modelName;
		private ValidableProperty2<string> _value;
	    private int? _selectedOptionId;
        private Dictionary<int, string> _optionList;

		// Methods
		public ScreenDataFieldHolder(IScreenField field)
		{
		}


        // Properties
        public override string ModelName
        {
            get { return _modelName; }
            set
            {
                _modelName = value;
                // Notifies bindings even when the new name equals the old one.
                RaisePropertyChanged(() => ModelName);
            }
        }
	}

}
