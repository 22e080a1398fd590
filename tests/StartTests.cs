/*
 * Checks that Main, with Initialized and DomainCount reset to 0, returns 0 and sets both to 1.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
	[Fact]
	public void MainLoadsTheModuleAndReturnsZero()
	{
		Module1.Initialized = 0;
		Module1.DomainCount = 0;
		Assert.Equal(0, Module1.Main(new string[0]));
		Assert.Equal(1, Module1.Initialized);
		Assert.Equal(1, Module1.DomainCount);
	}
}
