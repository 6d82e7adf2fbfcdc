// Stand-in for the standard asset MouseLook; the game only names its type.
using UnityEngine;

public class MouseLook : MonoBehaviour
{
}
