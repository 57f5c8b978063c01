/*
 * Currency choices, with NONE last at value 3 rather than as the zero default.
 */
using BELLERA.BRIRITRO.TaskFlow.Core;

namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    public enum Currency
    {
        EURO,
        GBP,
        USD,
        NONE
    }
}
