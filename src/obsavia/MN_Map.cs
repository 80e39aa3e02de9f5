/*
 * Holds plain data used by the map loaders: CfgField, a grid cell's number, tile type and world
 * position, whose values are set together through SetData. It also holds User, a component keeping
 * the player's gold, hit points and stage count, and MN_Map, a component whose methods have no
 * body.
 */
using UnityEngine;

namespace obsavia
{
    [System.Serializable]
    public class CfgField
    {
        public int No { get; private set; }
        public int TileNo { get; private set; }
        public Vector3 Pos { get; private set; }

        /// <summary>
        /// Replaces all three values at once, building Pos from the three coordinates.
        /// </summary>
        public void SetData(int No, int TileNo, float x, float y, float z)
        {
            this.No = No;
            this.TileNo = TileNo;
            this.Pos = new Vector3(x, y, z);
        }
    }


    //플레이어 관련 public 변수는 이곳에서 관리한다.
    public class User:MonoBehaviour
    {
        public int Gold;
        public int Hp;

        public int StageCount;
    }

    public class MN_Map : MonoBehaviour
    {
        public MN_Map()
        {
        }
        public void DrawBaseField()
        {
        }
        public void DrawCustomField()
        {
        }
    }
}
