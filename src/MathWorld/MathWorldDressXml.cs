/*
 * Parses the dress rows into a list kept in row order. Lookups filter it with linear scans by
 * type, by type and id, or by unlocking city.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace MathWorld
{
    /// <summary>
    /// The dress table, in Id order within each type.
    /// </summary>
    public class MathWorldDressXml
    {
        private readonly List<MathWorldDressData> _dresses = new List<MathWorldDressData>();

        public MathWorldDressXml(List<XmlElement> rows)
        {
            foreach (XmlElement row in rows)
            {
                MathWorldDressData data = new MathWorldDressData();
                data.Id = row.GetAttribute("Id");
                // Type must be a LandDressType name such as "House", and anything else throws; a
                // non-numeric Coin throws too.
                data.Type = (LandDressType)Enum.Parse(typeof(LandDressType), row.GetAttribute("Type"));
                data.Coin = int.Parse(row.GetAttribute("Coin"));
                data.UnlockCityid = row.GetAttribute("UnlockCityid");
                _dresses.Add(data);
            }
        }

        public IEnumerable<MathWorldDressData> GetTypeData(LandDressType type)
        {
            // FindAll builds a new list on each call.
            return _dresses.FindAll(d => d.Type == type);
        }

        /// <summary>Null when the type has no such id.</summary>
        public MathWorldDressData GetDataById(LandDressType type, string id)
        {
            // An id only has to be unique within its type, because a house and a roof with the
            // same id are told apart here.
            return _dresses.Find(d => d.Type == type && d.Id == id);
        }

        /// <summary>The dresses that the city's unlock brings.</summary>
        public List<MathWorldDressData> GetCityUnLockDressData(string cityId)
        {
            // This is an exact match, so a city that brings no dresses gives an empty list, not
            // null.
            return _dresses.FindAll(d => d.UnlockCityid == cityId);
        }
    }
}
