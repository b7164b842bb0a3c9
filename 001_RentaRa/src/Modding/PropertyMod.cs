namespace RentaRa.Modding
{
    /// <summary>
    /// A change of one property of a node of a parameter tree.
    /// </summary>
    public class PropertyMod
    {
        public string PropertyName { get; set; }
    }
}
