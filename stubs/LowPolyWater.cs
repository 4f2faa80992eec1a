// Stand-in for the Low Poly Water asset: the scripts only switch its component on and off.
namespace LPWAsset
{
    public class LowPolyWaterScript : UnityEngine.MonoBehaviour { }
}
