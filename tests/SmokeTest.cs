using Xunit;

public class SmokeTest
{
	[Fact]
	public void MatchOfThree()
	{
		string level = Play.Level(1, new[] {
			"B P B P B",
			"P B P B P",
			"B P B P B",
			"R R O B P",
			"O G R G O" }, turns: 10, tasks: new[] { new[] { 2, 2, 0, 3 } });
		Play p = Play.Map(Play.Levels(level)).Level(1);
		System.IO.File.AppendAllText("/tmp/smoke.txt", p.Show());
		p.Do("drag 2,1 2,0", "wait 4");
		System.IO.File.AppendAllText("/tmp/smoke.txt", p.Show());
		Assert.Equal(9, p.Int("Moves"));
	}
}
