/*
 * Declares a driller visual type that adds no members to GearVisual.
 */
using UnityEngine;

namespace Digger
{
    public class DrillerVisual:GearVisual
    {

    }
}
