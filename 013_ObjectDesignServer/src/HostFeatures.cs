/*
 * Keeps an ordered set of feature GUIDs in a Visual Basic Collection, keyed by each GUID's string
 * form, and exposes it through the HostFeatures COM interface. Construction raises a shared
 * counter on ObjectDesign that the finalizer lowers again.
 */
using System;
using System.Collections.Generic;

namespace ObjectDesignServer
{
    using Microsoft.VisualBasic;
    using ObjectDesignServerInterop;
    using System.Runtime.InteropServices;
    using Base = ObjectDesignServerInterop.HostFeatures;

    [Guid("4ED1A401-4E70-4bdc-96F4-476034A916DE"),
        ProgId("HostFeatures_NET.HostFeatures")]
    public class HostFeatures : Base
    {
        Collection mCol;

        public VBGUID Add(ref VBGUID Feature)
        {
            // Adding a GUID that is already present throws, because Collection keys must be
            // unique.
            mCol.Add(Feature, CommonRoutines.StringFromGUID(Feature, true), null, null);

            return Feature;
        }

        public void Clear()
        {
            // Swapping in a new collection drops every entry but leaves the instance counter
            // alone.
            mCol = new Collection();
        }

        public VBGUID get_Item(short Index)
        {
            // Collection positions start at 1, so Index 1 returns the first GUID added.
            return (VBGUID)(mCol[(int)Index] ?? new VBGUID());
        }

        public int get_Count()
        {
            return mCol.Count;
        }

        int Base.Count => get_Count();

        VBGUID Base.this[short Index] => get_Item(Index);

        public void Remove(short Index)
        {
            // Removal is by 1-based position, and later items shift down one place.
            mCol.Remove((int)Index);
        }

        private void Class_Initialize_Renamed()
        {
            mCol = new Collection();
            ObjectDesign.HostFeaturesCount++;
        }

        public HostFeatures()
        {
            Class_Initialize_Renamed();
        }

        private void Class_Terminate_Renamed()
        {
            ObjectDesign.HostFeaturesCount--;
        }

        ~HostFeatures()
        {
            Class_Terminate_Renamed();
        }
    }
}
