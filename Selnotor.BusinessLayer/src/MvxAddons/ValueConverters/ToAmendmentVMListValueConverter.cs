/*
 * Wraps one AmendmentViewModel in a new single-item list, for bindings that expect a list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MvvmCross.Converters;
using Selnotor.BusinessLayer.ViewModels;

namespace Selnotor.BusinessLayer.MvxAddons.ValueConverters
{
	public class ToAmendmentVMListValueConverter : MvxValueConverter<AmendmentViewModel, List<AmendmentViewModel>>
	{
		/// <summary>
		/// A null value still yields a list holding one null entry.
		/// </summary>
		protected override List<AmendmentViewModel> Convert (AmendmentViewModel value, Type targetType, object parameter, CultureInfo culture) => new List<AmendmentViewModel>() { value };
	}
}
