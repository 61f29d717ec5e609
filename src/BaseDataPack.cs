/*
 * Empty abstract base class shared by the inventory and equipment save packs.
 */
using UnityEngine;

public abstract class BaseDataPack 
{
}
