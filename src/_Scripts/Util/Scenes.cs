/*
 * Collects scene-name string constants; AdController compares the active scene against the literal
 * "GameScene" rather than Game.
 */
namespace Assets._Scripts.Util
{
    public class Scenes
    {
        public const string Scnene = "Scene";
        public const string Splash = "SplashScene";
        public const string Trailer = "TrailerScene";
        public const string Intro = "IntroScene";
        public const string Game = "GameScene";
        public const string Pack = "Pack";
        public const string Level = "Level";
        public const string ThankYouScene = "ThankYouScene";
    }
}
