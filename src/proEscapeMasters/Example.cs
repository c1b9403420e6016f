/*
 * Declares an empty public class, Example, with no fields or methods.
 */
using UnityEngine;
namespace proEscapeMasters
{
    public class Example
    {
    }
}
