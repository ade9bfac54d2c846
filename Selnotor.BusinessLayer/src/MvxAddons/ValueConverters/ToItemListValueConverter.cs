using System;
using System.Collections.Generic;
using System.Globalization;
using MvvmCross.Converters;
using Selnotor.DataModels;

namespace Selnotor.BusinessLayer.MvxAddons.ValueConverters
{
    /// <summary>
    /// Converts a GuidModel to a list of GuidModels
    /// 
    /// This is used to get the navigation on ratings transferred to the dashboard
    /// </summary>
    public class ToItemListValueConverter : MvxValueConverter<IGuidModel, List<IGuidModel>>
	{
		/// <summary>
		/// Returns a new one-item list on each call; a null value gives a list with a single null.
		/// </summary>
		protected override List<IGuidModel> Convert (IGuidModel value, Type targetType, object parameter, CultureInfo culture) => new List<IGuidModel>() { value };
	}
}
