namespace EvdeMex
{
    /// <summary>
    /// One pickup centre in Checkout's list.
    /// </summary>
    public class CenterModel
    {
        public string Center { get; set; }
    }
}
