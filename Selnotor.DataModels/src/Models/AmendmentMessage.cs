/*
 * Message in an amendment's thread; its User is not a ModelBase, so GetAllObjects stops here.
 */
using System;

namespace Selnotor.DataModels.Models
{
    public sealed class AmendmentMessage : SoftDeleteModelBase
    {
        public override Guid Id { get; set; }

        public DateTime Date { get; set; }
        public string Text { get; set; }

        public UserInfo User { get; set; }

        public MessageDirection Direction { get; set; }
    }
}
