/*
 * Paging request: CurrentPage counts from 1 and PageSize is the number of rows per page.
 */
namespace GALREVAN.Identity.Models.UserModels
{
    public class UserQueryModel
    {
        public Guid ApplicationId { get; set; }
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
    }
}
