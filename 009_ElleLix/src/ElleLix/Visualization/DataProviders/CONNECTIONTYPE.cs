/*
 * Connection kinds numbered consecutively from DDE at 1 to CT_ELLELIX_GRAPHIC_LOCAL at 7.
 */
namespace ElleLix.Visualization.DataProviders
{
    public enum CONNECTIONTYPE
    {
        DDE = 1,
        SUITELINK = DDE + 1,
        SUITELINK_THREAD = SUITELINK + 1,
        CT_LMX = SUITELINK_THREAD + 1,
        CT_SQL = CT_LMX + 1,
        CT_HTTP = CT_SQL + 1,
        CT_ELLELIX_GRAPHIC_LOCAL = CT_HTTP + 1,
    }
}
