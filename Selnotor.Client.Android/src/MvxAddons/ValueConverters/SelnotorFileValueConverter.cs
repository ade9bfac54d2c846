/*
 * Maps file metadata to the full path of a matching file in the app's internal files directory, or
 * returns null when there is none.
 */
using System;
using System.Globalization;
using System.IO;

using Android.App;
using MvvmCross.Converters;
using Selnotor.DataModels.Models;

namespace Selnotor.Client.Android.MvxAddons.ValueConverters
{
    public class SelnotorFileValueConverter : MvxValueConverter<FileInformation, string>
    {
        protected override string Convert(FileInformation fileInformation, Type targetType, object parameter, CultureInfo culture)
        {
            if (fileInformation == null)
                return null;

            var directoryPath = Application.Context.ApplicationContext.FilesDir.AbsolutePath;
            // Any extension matches the id, so id 42 finds 42.jpg. When several files match, the
            // first one returned wins, and that order is not defined.
            var files = Directory.GetFiles(directoryPath, $"{fileInformation.Id}.*");

            return files.Length > 0 ? files[0] : null;
        }
    }
}
