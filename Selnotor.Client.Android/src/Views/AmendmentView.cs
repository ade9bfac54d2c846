/*
 * Shows an amendment screen with two lists, one for the current time entry and one for the
 * suggested entry, plus a list of responses. OnCreate gives the response list a template selector.
 * UpdateTemplates picks the item layouts of the two entry lists from each view model's view type.
 * It runs on every resume and on every property change of the view model, and it returns early
 * until both view models and both lists exist.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.Widget;
using Google.Android.Material.FloatingActionButton;
using MvvmCross.DroidX.RecyclerView;
using Selnotor.BusinessLayer.ViewModels;
using Selnotor.Client.Android.Extensions;
using Selnotor.Client.Android.Fragments.Amendments;

namespace Selnotor.Client.Android.Views
{
  [SuppressMessage("ReSharper", "UnusedMember.Global", Justification = "The method is pushed by the system")]
  public sealed partial class AmendmentView : MvvmCross.Platforms.Android.Views.MvxActivity<AmendmentViewModel>
  {
    private MvxRecyclerView amendmentNew;
    private MvxRecyclerView amendmentOld;

    protected override void OnCreate(Bundle bundle)
    {
      base.OnCreate(bundle);
      SetContentView(Resource.Layout.AmendmentView);

      
      SetTitle(GetString(Resource.String.Amendment));
      amendmentOld = FindViewById<MvxRecyclerView>(Resource.Id.amendmentOld);
      amendmentNew = FindViewById<MvxRecyclerView>(Resource.Id.amendmentNew);
      var responseList = FindViewById<MvxRecyclerView>(Resource.Id.amendmentResponseList);
      // The recycler's adapter must already exist here, or this assignment fails.
      responseList.Adapter.ItemTemplateSelector = new AmendmentMessageTemplateSelector();
      HookupToolbar(Resource.Id.toolbare);
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
    {
      // Passes the result to Xamarin.Essentials so that permission requests made through it can
      // complete.
      Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
      base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }
    
    protected override void OnResume()
    {
      base.OnResume();
      // Reapplies the templates whenever the screen comes back into view.
      UpdateTemplates();
    }

    private void SetTitle(string title)
    {
      Title = title;

      if (SupportActionBar != null)
      {
        SupportActionBar.Title = title;
      }
    }

    protected override void OnViewModelSet()
    {
      base.OnViewModelSet();

      if (ViewModel is null)
      {
        return;
      }

      // Any property change reruns UpdateTemplates, not only changes to the two time entry view
      // models.
      ViewModel.PropertyChanged += (sender, args) =>
      {
        UpdateTemplates();
      };
    }

    private void UpdateTemplates()
    {
      if (ViewModel?.TimeEntryVM is null || ViewModel.SuggestedTimeEntryVM is null)
      {
        return;
      }

      // The lists are found in OnCreate after base.OnCreate. A property change before that finds
      // them null, and OnResume applies the templates later.
      if (amendmentOld is null || amendmentNew is null)
      {
        return;
      }

      // Example: a current entry whose ViewType is Absence gets the absence item layout. Any value
      // not listed falls back to the plain time entry layout, the same one WithoutCostcenter uses.
      switch (ViewModel.TimeEntryVM.ViewType())
      {
        case TimeEntryViewModelExtension.TimeEntryViewViewType.TimeEntryWithoutCostcenter:
          amendmentOld.ItemTemplateId = Resource.Layout.TimeEntryOverviewTimeEntryItemView;
          break;
        case TimeEntryViewModelExtension.TimeEntryViewViewType.TimeEntryWithCostcenter:
          amendmentOld.ItemTemplateId = Resource.Layout.TimeEntryOverviewTimeEntryItemViewCostcenter;
          break;
        case TimeEntryViewModelExtension.TimeEntryViewViewType.TimeEntryWithCostcenterAndSubconstcenter:
          amendmentOld.ItemTemplateId = Resource.Layout.TimeEntryOverviewTimeEntryItemViewCostcenterSubconstcenter;
          break;
        case TimeEntryViewModelExtension.TimeEntryViewViewType.Absence:
          amendmentOld.ItemTemplateId = Resource.Layout.TimeEntryOverviewAbsenceItemView;
          break;
        default:
          amendmentOld.ItemTemplateId = Resource.Layout.TimeEntryOverviewTimeEntryItemView;
          break;
      }

      // The same mapping is applied to the suggested entry, so the two lists can use different
      // layouts.
      switch (ViewModel.SuggestedTimeEntryVM.ViewType())
      {
        case TimeEntryViewModelExtension.TimeEntryViewViewType.TimeEntryWithoutCostcenter:
          amendmentNew.ItemTemplateId = Resource.Layout.TimeEntryOverviewTimeEntryItemView;
          break;
        case TimeEntryViewModelExtension.TimeEntryViewViewType.TimeEntryWithCostcenter:
          amendmentNew.ItemTemplateId = Resource.Layout.TimeEntryOverviewTimeEntryItemViewCostcenter;
          break;
        case TimeEntryViewModelExtension.TimeEntryViewViewType.TimeEntryWithCostcenterAndSubconstcenter:
          amendmentNew.ItemTemplateId = Resource.Layout.TimeEntryOverviewTimeEntryItemViewCostcenterSubconstcenter;
          break;
        case TimeEntryViewModelExtension.TimeEntryViewViewType.Absence:
          amendmentNew.ItemTemplateId = Resource.Layout.TimeEntryOverviewAbsenceItemView;
          break;
        default:
          amendmentNew.ItemTemplateId = Resource.Layout.TimeEntryOverviewTimeEntryItemView;
          break;
      }
    }
  }
}
