namespace FentaRel
{
    /// <summary>
    /// Marks a type that ViewPage can create and use as its BindingContext.
    /// </summary>
    public interface IViewModel
    {
    }
}
