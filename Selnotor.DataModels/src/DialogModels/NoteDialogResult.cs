/*
 * Result of a note dialog: a given note means not canceled, otherwise Note is empty.
 */
namespace Selnotor.DataModels.DialogModels
{
    public sealed class NoteDialogResult : CancelableDialogResultBase
    {
        public NoteDialogResult(string note)
            : base(false)
        {
            this.Note = note;
        }

        /// <summary>
        /// Called with no argument, this yields a canceled result.
        /// </summary>
        public NoteDialogResult(bool canceled = true)
            : base(canceled)
        {
            Note = string.Empty;
        }

        public string Note { get; }
    }
}
