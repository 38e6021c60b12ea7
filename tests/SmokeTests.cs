using Xunit;

public class SmokeTests
{
	[Fact]
	public void HostStarts()
	{
		Assert.Equal(0, Program.Main(new string[0]));
	}
}
