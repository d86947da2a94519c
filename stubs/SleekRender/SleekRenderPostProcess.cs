// Stand-in for the SleekRender post-processing component (plain, not the vendor's code): a component that is
// enabled or disabled; no image effect is applied.
using UnityEngine;

namespace SleekRender
{
    public class SleekRenderPostProcess : MonoBehaviour { }
}
