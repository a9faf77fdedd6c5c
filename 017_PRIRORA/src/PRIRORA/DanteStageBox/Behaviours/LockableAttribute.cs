/*
 * Marker attribute with no data, usable on any target but at most once each.
 */
using System;

namespace PRIRORA.DanteStageBox.Behaviours
{
    [AttributeUsage( AttributeTargets.All, AllowMultiple = false )]
	public class LockableAttribute : Attribute
	{
        public LockableAttribute()
        {
          
        }
    }
}
