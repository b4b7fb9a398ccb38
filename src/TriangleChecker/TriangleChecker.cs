/*
 * Declares an empty TriangleChecker component that has no behaviour.
 */
using UnityEngine;
namespace TriangleChecker
{
    public class TriangleChecker : MonoBehaviour { }
}
