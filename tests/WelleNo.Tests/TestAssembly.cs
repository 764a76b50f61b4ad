using Xunit;

// Many jobs share static state (DbHelper.DbInfo, AppHost.Current, WaitHelper), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
