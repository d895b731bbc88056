// Stand-in for the DOTween tweening package: PhotoScene only names the namespace DG.Tweening.
namespace DG.Tweening
{
	internal static class Placeholder
	{
	}
}
