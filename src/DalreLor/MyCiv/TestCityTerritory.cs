/*
 * Start must run before UpdateTerritory, because it builds the HexGrid the outline is computed on
 * and replaces pts with the points from the file. iVector2D is a serialisable integer pair, so pts
 * appears as an editable list in the inspector.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using DalreLor.Shared.Hex;
using DalreLor.Shared.Utils;
using DalreLor.Shared.UI;

namespace DalreLor.MyCiv
{
    [System.Serializable]
    public struct iVector2D
    {
        public int x;
        public int y;

        public iVector2D(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>
    /// Loads hex coordinates from TestTerritory.txt and feeds the outline they form to a
    /// HexZoneHelper.
    /// </summary>
    public class TestCityTerritory : MonoBehaviour
    {
        HexGrid _hexGrid;
        
        public List<iVector2D> pts;
        public HexZoneHelper helper;

        // Use this for initialization
        void Start()
        {
            _hexGrid = new HexGrid(128, 128, 15f, true, 20);

            pts.Clear();
            // The relative path resolves against the process working directory. Each line must be
            // "x;y" with two integers, and a line without ';' makes tokens[1] throw.
            StreamReader reader = new StreamReader("TestTerritory.txt");
            string strLine = reader.ReadLine();
            while (strLine != null)
            {
                string[] tokens = strLine.Split(new char[] { ';' });
                pts.Add(new iVector2D(Convert.ToInt32(tokens[0]), Convert.ToInt32(tokens[1])));
                strLine = reader.ReadLine();
            }
            reader.Close();
        }

        List<HexPoint> GetHexPointsFromiVector2D(List<iVector2D> vec)
        {
            List<HexPoint> hexPts = new List<HexPoint>();

            for (int i = 0; i < vec.Count; i++)
            {
                hexPts.Add(new HexPoint(vec[i].x, vec[i].y));
            }
            return hexPts;
        }
        

        public void UpdateTerritory()
        {
            // GetHexPointsFromiVector2D copies each (x, y) pair into a HexPoint in the same order,
            // and the grid then computes the outline from those points.
            List<Vector3> territoryPoints = _hexGrid.GetTerritoryForRageSpline(GetHexPointsFromiVector2D(pts));

            helper.SetPoints(territoryPoints);
        }
    }
}
