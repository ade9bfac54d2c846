/*
 * Progress display data: text, description, progress value and an indeterminate flag.
 */
namespace Selnotor.DataModels
{
    public sealed class ProgressInfo
    {
        public string Text { get; set; }
        public string Description { get; set; }
        public float CurrentProgress { get; set; }
        public bool Indeterminate { get; set; }
    }
}
