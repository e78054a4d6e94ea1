/*
 * Holds one page of results together with the total number of pages.
 */
namespace GALREVAN.Framework.Models
{
    public class PagingResponse<T>
    {
        public List<T> Content { get; set; } = new List<T>();
        public int TotalPages { get; set; }
    }
}
