/*
 * Adds nothing to PullToRefreshLayout beyond a constructor that calls the base.
 */
using Refractored.XamForms.PullToRefresh;

namespace CYDEVEX.View
{
    public class FaultTolerantPullToRefresh : PullToRefreshLayout
    {
        public FaultTolerantPullToRefresh() : base()
        {
        }
    }
}
