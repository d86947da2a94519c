// Stand-in for Unity's UnityEngine.Rendering namespace (plain, not Unity's code): src imports it but uses none of its types.
namespace UnityEngine.Rendering
{
}
