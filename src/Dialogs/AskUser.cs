namespace Velrorex
{
    /// <summary>
    /// Asks which Velrorex user a new ticket or task is for. The list and its handling come from
    /// AskRelatedObject; only the texts differ.
    /// </summary>
    public partial class AskUser : AskRelatedObject
    {
        public AskUser()
        {
            InitializeComponent();
        }
    }
}
