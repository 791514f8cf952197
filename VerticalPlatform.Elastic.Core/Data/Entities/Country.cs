namespace VerticalPlatform.Elastic.Core.Data.Entities
{
    /// <summary>
    /// A country that content is shown in; country 0 stands for every country.
    /// </summary>
    public class Country
    {
        public int Id { get; set; }
    }
}
