/*
 * Attaches a Field record to a tile GameObject for lookup.
 */
using UnityEngine;

public class FieldController : MonoBehaviour
{
    public Field Field;
}
