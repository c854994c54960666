// Stand-in for the Klak NDI package (Klak.Ndi): the sender component exists and can be enabled; no video leaves the machine.
using UnityEngine;

namespace Klak.Ndi
{
    public sealed class NdiSender : MonoBehaviour
    {
    }
}
