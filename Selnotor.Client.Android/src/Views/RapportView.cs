/*
 * Android screen for a rapport entry, bound to RapportViewModel through MvvmCross. It mirrors the
 * absence screen but uses its own layout, menu and dialog title. The lock state and the
 * create/edit mode decide which of the save, delete and lock items appear. Permission and camera
 * results are routed back to the picture commands and the image service. Each new invalid
 * ValidationResult opens a dialog with the first error.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using MvvmCross.Platforms.Android.Views;
using System;
using System.Linq;
using Selnotor.BusinessLayer.ViewModels;
using Selnotor.Client.Android.Helpers;
using Selnotor.Client.Android.Utils;
using Xamarin.Essentials;
using MvvmCross;
using Selnotor.DataModels.Services;

namespace Selnotor.Client.Android.Views
{
    public sealed partial class RapportView : MvxActivity<RapportViewModel>
    {
        #region Options Menu

        /// <summary>
        /// Set by OnCreateOptionsMenu. Until then UpdateOptionsMenuState returns without doing
        /// anything.
        /// </summary>
        private IMenuItem deleteMenu;
        private IMenuItem lockMenu;
        private IMenuItem saveMenu;

        #endregion Options Menu

        /// <summary>
        /// May be null when the layout lacks the floating menu, so it is only closed through
        /// null-conditional calls.
        /// </summary>
        private Clans.Fab.FloatingActionMenu floatingActionMenu;
        /// <summary>
        /// Stored so the exact delegate can be unsubscribed in OnDestroy.
        /// </summary>
        private System.ComponentModel.PropertyChangedEventHandler validationErrorHandler;


        #region Event Handlers
        
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Inflating the layout first lets the toolbar hookup and FindViewById find their
            // views.
            SetContentView(Resource.Layout.rapport);

            // If no action bar exists yet, the title is kept only on the activity's Title.
            SetTitle(GetString(Resource.String.timesheetlist_header));
            this.HookupToolbar(Resource.Id.toolbar);
            this.floatingActionMenu = FindViewById<Clans.Fab.FloatingActionMenu>(Resource.Id.floating_menu);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Xamarin.Essentials receives the results first so its own pending permission requests
            // can finish.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            if (requestCode == (int)PermissionRequestCode.StartTakePicture)
            {
                // If the request was interrupted (no results) or any permission is denied, nothing
                // happens. If all are granted, the command runs again with this activity, now with
                // the permission it asked for.
                if (grantResults.Length == 0 || grantResults.Any(w => w == Permission.Denied)) return;

                // The command receives this activity as its parameter.
                ViewModel.TakePictureCmd.Execute(this);
            }
            else if (requestCode == (int)PermissionRequestCode.StartChoosePicture)
            {
                // The same all-granted rule applies to choosing a picture.
                if (grantResults.Length == 0 || grantResults.Any(w => w == Permission.Denied)) return;

                ViewModel.ChoosePictureCmd.Execute(this);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (requestCode == (int)ActivityRequestCode.StartTakePicture)
            {
                // The image service finishes the capture only when the camera returned Ok.
                if (resultCode != Result.Ok) return;

                var imageService = Mvx.IoCProvider.Resolve<IPlatformImageService>();

                imageService.EndTakePicture();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Runs on every resume; before the menu is created the guards inside make it a no-op.
            UpdateOptionsMenuState();

            // Closing without animation avoids showing a menu left open from an earlier visit.
            floatingActionMenu?.Close(false);
        }

        protected override void OnPause()
        {
            floatingActionMenu?.Close(false);

            base.OnPause();
        }

        /// <summary>
        /// The view model can outlive this activity, so its handler that shows dialogs here is removed.
        /// </summary>
        protected override void OnDestroy()
        {
            if (ViewModel != null)
                ViewModel.PropertyChanged -= validationErrorHandler;

            base.OnDestroy();
        }

        #endregion Event Handlers

        #region Title

        private void SetTitle(string title)
        {
            Title = title;

            if (SupportActionBar != null)
                SupportActionBar.Title = title;
        }

        #endregion Title

        #region Options Menu

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The base result is kept as the return value; rapport_menu provides the three items
            // used below.
            var result = base.OnCreateOptionsMenu(menu);

            MenuInflater.Inflate(Resource.Menu.rapport_menu, menu);

            this.saveMenu = menu.FindItem(Resource.Id.save);
            this.deleteMenu = menu.FindItem(Resource.Id.delete);
            this.lockMenu = menu.FindItem(Resource.Id.locked);

            this.UpdateOptionsMenuState();

            return result;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Delete and save are consumed by returning true; any other item is passed to the
                // base class.
                case Resource.Id.delete:

                    ViewModel.DeleteCmd.Execute(null);

                    return true;
                case Resource.Id.save:

                    ViewModel.SaveCmd.Execute(null);

                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// With no entry context, save is shown and delete is hidden. A locked entry hides save and
        /// delete and shows the lock icon. Delete is offered only for entries that already exist,
        /// meaning their mode is not Create.
        /// </summary>
        private void UpdateOptionsMenuState()
        {
            if (ViewModel == null)
                return;

            if (saveMenu == null || deleteMenu == null || lockMenu == null)
                return;

            var editable = true;
            var canDelete = false;

            if (ViewModel?.TimeEntryContext != null)
            {
                editable = !ViewModel.TimeEntryContext.TimeEntry.IsLocked;
                // Examples: unlocked and new gives save only; unlocked and existing gives save and
                // delete; locked shows just the lock icon.
                canDelete = editable && ViewModel.TimeEntryContext.Mode != Selnotor.DataModels.Contexts.CreateOrEditTimeEntryContextMode.Create;
            }

            saveMenu.SetEnabled(editable);
            // Enabled state follows editable but visibility follows canDelete, so delete can be
            // enabled while hidden in Create mode.
            deleteMenu.SetEnabled(editable);

            saveMenu.SetVisible(editable);
            lockMenu.SetVisible(!editable);

            deleteMenu.SetVisible(canDelete);
        }
        #endregion Options Menu

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            
            if (ViewModel == null)
                return;

            // Reacts only to ValidationResult changes, on the thread that raised PropertyChanged.
            ViewModel.PropertyChanged += validationErrorHandler = (sender, args) =>
              {
                  if (args.PropertyName == nameof(RapportViewModel.ValidationResult))
                      ShowValidationError();
              };
        }

        private void ShowValidationError()
        {
            if (ViewModel.ValidationResult == null || ViewModel.ValidationResult.IsValid) return;

            // The dialog is created on the UI thread because the property change may come from
            // another thread.
            RunOnUiThread(() =>
            {
                var builder = new AlertDialog.Builder(this, Resource.Style.AppAlertDialogTheme);

                builder.SetIcon(Resource.Drawable.trending_down);
                builder.SetTitle(AndroidUtils.GetStringByName(this, "rapport_validation_error_title"));
                // Shows only the first error; the message is looked up as a string resource name
                // and falls back to the raw text.
                builder.SetMessage(AndroidUtils.GetStringByName(this, ViewModel.ValidationResult.Errors.First().ErrorMessage));

                // Declared first so the OK click handler can refer to the dialog that Create
                // assigns afterwards.
                AlertDialog dialog = null;
                builder.SetPositiveButton(Resource.String.okay, (sender, args) =>
                {
                    dialog?.Dispose();
                });

                dialog = builder.Create();

                dialog.Show();
            });
        }
    }
}
