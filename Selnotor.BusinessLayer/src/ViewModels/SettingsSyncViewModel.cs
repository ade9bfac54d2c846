namespace Selnotor.BusinessLayer.ViewModels
{
    // ReSharper disable once UnusedMember.Global
    using MvvmCross.ViewModels;

    /// <summary>
    /// Settings for the <see cref="Views.SyncView" />.
    /// </summary>
    public sealed class SettingsSyncViewModel : MvxViewModel
    {
    }
}
