namespace Example
{
	public static partial class Scenes
	{
		static void Title() { }
		static void TrialEnding() { }
		static void Ending() { }
		static void Gallery() { }
		static void IntroloopDemo() { }
	}
}
