/*
 * Empty component with no members; the scene adds it to Menus.
 */
using UnityEngine;

public class CinematicOpening : MonoBehaviour
{
}
