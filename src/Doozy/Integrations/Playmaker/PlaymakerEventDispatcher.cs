/*
 * Declares an empty component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace Doozy.Integrations.Playmaker
{
    public class PlaymakerEventDispatcher : MonoBehaviour
    {
    }
}
