/*
 * Two empty classes with no properties, so they carry no data.
 */
namespace DAL.Workflow.Models
{
    public class RequestSearchModel { }
    public class SearchEmpTrackDto { }
}
