/*
 * Enumerates message recipients: all, others, their buffered variants, or the authority.
 */
namespace Foundation
{
    public enum NetworkTarget
    {
        All = 0,
        AllBuffered = 1,
        Others = 2,
        OthersBuffered = 3,
        Authority = 4
    }
}
