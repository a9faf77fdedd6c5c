/*
 * Data-free marker attribute, applicable to any target but only once per target.
 */
using System;

namespace PRIRORA.DanteStageBox.Behaviours
{
    [AttributeUsage( AttributeTargets.All, AllowMultiple = false )]
	public class LockerAttribute : Attribute
	{
        public LockerAttribute()
        {
          
        }
    }
}
