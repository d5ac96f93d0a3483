namespace Velrorex
{
    /// <summary>
    /// Asks which Velrorex user a new ticket or task is for. The list and its handling come from
    /// AskRelatedObject; only the prompt differs.
    /// </summary>
    public partial class AskUser : AskRelatedObject
    {
        public AskUser()
        {
            Name = "AskUser";
            labelPrompt.Text = "Assign to user:";
        }
    }
}
