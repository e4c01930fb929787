/*
 * Two data sources: Primary is 1 and Secondary is 2.
 */
namespace ElleLix.Visualization.DataProviders
{
    public enum DATASOURCE
    {
        Primary = 1,
        Secondary = Primary + 1
    }
}
