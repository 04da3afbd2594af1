/*
 * Holds the module that the pages read their settings and texts from, starting with a PAN1780.
 */
namespace OblaLio
{
    static class GlobalCtx
    {
        public static Module selectedModule = new PAN1780();
    }
}
