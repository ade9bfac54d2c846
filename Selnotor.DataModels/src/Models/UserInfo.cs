/*
 * A user's name, type and display name with sync timestamps. It is not a ModelBase, so it has no
 * Id and compares by reference.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Selnotor.DataModels.Models
{
    public sealed class UserInfo : INotifyPropertyChanged, ISyncAndModifyState
    {
        public string Username { get; set; }
        public UserType UserType { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string DisplayName { get; set; }
        public DateTime LastModified { get; set; }
        public DateTime? LastSynchronized { get; set; }
    }
}
