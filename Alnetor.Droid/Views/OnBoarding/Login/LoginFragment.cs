/*
 * Builds the login screen and keeps its inputs across re-creation. OnCreateView inflates the
 * layout with bindings, fills the labels from AppResources, and binds the username, password,
 * login command, button state, refresh command and selected MIS to LoginViewModel. Progress and
 * MIS popup visibility are bound straight to properties of the hosting LoginView.
 * OnSaveInstanceState writes the username, the password and the SelectedMis as JSON into the
 * bundle under three keys. On re-creation, OnCreateView reads them back into the view model before
 * the binding set is applied, and both sides use WritablePropertiesOnlyResolver so the JSON
 * round-trips the same properties.
 */
using Android.Content;
using Android.OS;
using Android.Preferences;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using Java.Lang;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using Newtonsoft.Json;
using Alnetor.Core;
using Alnetor.Core.Database.Models.OnBoarding;
using Alnetor.Core.Services.Json;
using Alnetor.Core.Services.OnBoarding;
using Alnetor.Core.ViewModels.OnBoarding;
using TalbeZo.Forms.Validation;
using Fragment = Android.Support.V4.App.Fragment;
namespace Alnetor.Droid.Views.OnBoarding.Login
{
	public class LoginFragment : MvxFragment
	{
		private EditText _txtUsername;
		private EditText _txtPassword;
		private TextView _misNameLabel;
		private TextView _usernameLabel;
		private TextView _passwordLabel;
		private TextView _misPopUp;
		private Button _btnLogin;
		private ImageButton _refreshMisButton;
		private string _loginError;
		private Mis _selectedMis;
		private const string LoginUsernameKey = "LoginUsernameKey";
		private const string LoginPasswordKey = "LoginPasswordKey";
		private const string LoginSelectedMisKey = "LoginSelectedMisKey";

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle inState)
		{
			base.OnCreateView(inflater, container, inState);
			var view = this.BindingInflate(Resource.Layout.View_Login, container, false);

			_misPopUp = view.FindViewById<TextView>(Resource.Id.MisPopUpDialog);
			_misNameLabel = view.FindViewById<TextView>(Resource.Id.misnameLabel);
			_txtUsername = view.FindViewById<EditText>(Resource.Id.misLoginUsername);
			_txtPassword = view.FindViewById<EditText>(Resource.Id.misLoginPassword);
			_btnLogin = view.FindViewById<Button>(Resource.Id.misBtnLogin);
			_usernameLabel = view.FindViewById<TextView>(Resource.Id.usernameLabel);
			_passwordLabel = view.FindViewById<TextView>(Resource.Id.passwordLabel);
			_refreshMisButton = view.FindViewById<ImageButton>(Resource.Id.refreshMisButton);

			// Restoration runs before set.Apply, so the bindings below push the restored view
			// model values into the fields.
			if (inState != null)
			{
				var userName = inState.GetString(LoginUsernameKey);
				var password = inState.GetString(LoginPasswordKey);
				var serialisedMisModel = inState.GetString(LoginSelectedMisKey);
				LoginViewModel.Username = userName;
				LoginViewModel.Password = password;
				var settings = new JsonSerializerSettings
				{
					ContractResolver = new WritablePropertiesOnlyResolver()
				};
				// The MIS key is only written when SelectedMis was non-null, so it may be absent;
				// GetString then yields null and deserialization is skipped.
				if (!string.IsNullOrEmpty(serialisedMisModel))
				{
					var selectedMis = JsonConvert.DeserializeObject<Mis>(inState.GetString(LoginSelectedMisKey), settings);
					LoginViewModel.SelectedMis = selectedMis;
				}

			}

			_misNameLabel.Text = AppResources.MisName;
			_usernameLabel.Text = AppResources.Username;
			_passwordLabel.Text = AppResources.Password;
			_btnLogin.Text = AppResources.Login;
			var set = this.CreateBindingSet<LoginFragment, LoginViewModel>();
			set.Bind(this).For(p => p.LoginError).To(vm => vm.LoginError);
			set.Bind(_txtUsername).To(vm => vm.Username);
			set.Bind(_txtPassword).To(vm => vm.Password);
			set.Bind(this).For(p => p.SelectedMis).To(vm => vm.SelectedMis);
			// The Login command always receives true as its parameter when invoked from this
			// button.
			set.Bind(_btnLogin).For("Click").To(p => p.Login).CommandParameter(true);
			set.Bind(_btnLogin).For(v => v.Enabled).To(vm => vm.CanLogin);
			set.Bind(_refreshMisButton).For("Click").To(vm => vm.RefreshMisList);
			// These targets go through ParentActivity, which casts Activity to LoginView, so the
			// fragment only works when hosted by a LoginView.
			set.Bind(this).For(p => p.ParentActivity.ShowProgress).To(vm => vm.ProgressVisible);
			set.Bind(this).For(p => p.ParentActivity.ShowMisPopupDialog).To(vm => vm.ShowMisSelectionUi);
			set.Apply();
			_refreshMisButton.Click += _refreshMisButton_Click;
			return view;
		}
		void _refreshMisButton_Click(object sender, System.EventArgs e)
		{

		}
		/// <summary>
		/// Target of the view model's LoginError binding.
		/// </summary>
		public string LoginError
		{
			get
			{
				return _loginError;
			}
			set
			{
				// Null or empty values are ignored, so clearing the error keeps the last message
				// and leaves the field backgrounds as they were.
				if (string.IsNullOrEmpty(value))
				{
					return;
				}
				// A non-empty error sets all three input backgrounds to textbox_background before
				// the message is stored.
				_txtUsername.SetBackgroundResource(Resource.Drawable.textbox_background);
				_misPopUp.SetBackgroundResource(Resource.Drawable.textbox_background);
				_txtPassword.SetBackgroundResource(Resource.Drawable.textbox_background);
				_loginError = value;
			}
		}
		public LoginView ParentActivity
		{
			get
			{
				return (LoginView)Activity;
			}
		}
		/// <summary>
		/// Receives the view model's SelectedMis and is also the source read by
		/// OnSaveInstanceState.
		/// </summary>
		public Mis SelectedMis
		{
			get { return _selectedMis; }
			set
			{
				_selectedMis = value;
				// A non-null MIS sets the view model's ShowMisSelectionUi to false; a null value
				// leaves it unchanged.
				if (value != null)
				{
					((LoginViewModel)ViewModel).ShowMisSelectionUi = false;
				}
			}
		}
		private LoginViewModel LoginViewModel
		{
			get { return (LoginViewModel)ViewModel; }
		}

		public override void OnResume()
		{
			base.OnResume();
			// Label texts are read again from AppResources on every resume, not only when the view
			// is created.
			_misNameLabel.Text = AppResources.MisName;
			_passwordLabel.Text = AppResources.Password;
			_usernameLabel.Text = AppResources.Username;
			_btnLogin.Text = AppResources.Login;
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			// Username and password come from the edit texts rather than the view model, so
			// unbound edits are saved too.
			outState.PutString(LoginUsernameKey, _txtUsername.Text);
			outState.PutString(LoginPasswordKey, _txtPassword.Text);
			var settings = new JsonSerializerSettings
			{
				ContractResolver = new WritablePropertiesOnlyResolver()
			};
			// No MIS key is written when nothing is selected, which is the case the guard in
			// OnCreateView handles.
			if (SelectedMis != null)
			{
				var serialisedMisModel = JsonConvert.SerializeObject(SelectedMis, settings);
				outState.PutString(LoginSelectedMisKey, serialisedMisModel);
			}
		}
	}
}
