/*
 * Lets the user search the project's savings groups, pick one and start adding a dataset for it.
 * The first read of SavingsGroups loads all groups from ISavingsGroupService and keeps an
 * unfiltered list in OriginalGroups. FilterText depends on that list being loaded first. Setting
 * SelectedGroupId to a non-zero value enables CanAdd. AddDataSet then opens the dataset screen for
 * that group and closes this dialog.
 */
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using System.Runtime.CompilerServices;

using Alnetor.Core.Services.SavingsGroups;
using Alnetor.Core.Database.Models.SavingsGroups.Interfaces;
using Alnetor.Core.Services;
using Alnetor.Core.Extensions;
using Alnetor.Core.Services.Logging;
using Alnetor.Core.Helpers;
using Alnetor.Core.Enums;
using Alnetor.Core.ViewModels.SavingsGroups;

namespace Alnetor.Core.ViewModels.DatasetManipulation
{
    public class AddDatasetSelectGroupViewModel : DialogsViewModelBase
	{
		private readonly ILoggingService logger;

		private List<ISavingsGroup> _savingsGroups;
		private bool _showGroupsList;
		private MvxCommand _setGroupsListVisibleCommand;
		private MvxCommand _addDataSet;

		// Matches the formatted group number or the name, case-insensitively, as the group list's search does.
		public readonly ListFilterHelper<ISavingsGroup> SavingsGroupFilter = new ListFilterHelper<ISavingsGroup>((filter, groups) => groups
			.Where(g => g.GroupNo.ToMisNumber().ToLower().Contains(filter.ToLower()) || g.GroupName.ToLower().Contains(filter.ToLower()))
			.ToList());

		private string _filterText;
		private int _selectedGroupId;

		/// <summary>
		/// Zero means no group is picked. Its change is raised from the SelectedGroupId setter.
		/// </summary>
		public bool CanAdd
		{
			get
			{
				return SelectedGroupId != 0;
			}
		}

		public List<ISavingsGroup> OriginalGroups { get; set; }

		public List<ISavingsGroup> SavingsGroups
		{
			get
			{
				// Loads on first read, blocking through AsyncHelper.RunSync. A null result becomes
				// an empty list. OriginalGroups receives GetCopy of the full set, so later filters
				// start from every group.
				if (_savingsGroups == null)
				{
					_savingsGroups = AsyncHelper.RunSync(async () => await Mvx.Resolve<ISavingsGroupService>().GetAllProjectGroupsAsync()) ?? new List<ISavingsGroup>();
					this.OriginalGroups = _savingsGroups.GetCopy();
				}
				return _savingsGroups;
			}
			set
			{
				_savingsGroups = value;
				RaisePropertyChanged(() => SavingsGroups);
			}
		}

		/// <summary>
		/// Hides the base method so notifications are forwarded only when App.MvxRegistered is
		/// true.
		/// </summary>
		public new void RaisePropertyChanged<T>(System.Linq.Expressions.Expression<System.Func<T>> property)
		{
			if (App.MvxRegistered)
			{
				base.RaisePropertyChanged(property);
			}
		}

		public bool ShowGroupsList
		{
			get
			{
				return _showGroupsList;
			}
			set
			{
				_showGroupsList = value;
				// Also raises SavingsGroups so a list bound to it re-reads it when it is shown.
				RaisePropertyChanged(() => SavingsGroups);
				RaisePropertyChanged(() => ShowGroupsList);
			}
		}

		public MvxCommand SetGroupsListVisibleCommand
		{
			get
			{
				_setGroupsListVisibleCommand = _setGroupsListVisibleCommand
				?? new MvxCommand(() =>
				{
					ShowGroupsList = true;
				});

				return _setGroupsListVisibleCommand;
			}
		}

		public string FilterText
		{
			get
			{
				return _filterText;
			}
			set
			{
				_filterText = value;
				// Filters OriginalGroups, not the current list, so a shorter filter brings back
				// groups. For example, going from "ab" to "a" widens the result again.
				SavingsGroups = SavingsGroupFilter.GetFilteredList(OriginalGroups, value);
				RaisePropertyChanged(() => FilterText);
			}
		}

		public int SelectedGroupId
		{
			get
			{
				return _selectedGroupId;
			}
			set
			{
				_selectedGroupId = value;
				RaisePropertyChanged(() => SelectedGroupId);
				RaisePropertyChanged(() => CanAdd);
			}
		}

		public MvxCommand AddDataSet
		{
			get
			{
				// Created once and cached in _addDataSet.
				_addDataSet = _addDataSet ?? new MvxCommand(() =>
				{
					var viewModel = new SavingsGroupListingViewModel();
					// Navigation is handed to a new SavingsGroupListingViewModel with the selected
					// id, before this dialog closes itself.
					viewModel.GoToDatasetScreen(ViewModelNavType.New, this.SelectedGroupId, 0, 0, NavFromModel.AddDataset);
					Close(this);
				});
				return _addDataSet;
			}
		}
	}
}
