/*
 * Keeps a list of active winds and answers queries for the combined wind at a point. Directional
 * winds push everywhere along one fixed direction. Point winds push outward from a centre inside a
 * sphere whose radius grows by speed while speed falls by atten each second. Update advances the
 * point winds and removes any wind whose speed is zero or below, and GetWind sums the
 * contributions.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dorratec
{
    // 風管理クラス
    public class WindMgr : Singleton<WindMgr>
    {
        private class Wind {
            public int type;    // 種別
            // 球
            public Vector3 pos; // 座標
            public Vector3 dir; // 角度
            public float speed; // 風力
            public float radius;// 半径
            public float atten; // 減衰値（進むにつれて弱くなる）
        }

        private List<Wind> m_WindList = new List<Wind>();

        public void Awake()
        {
            if (this != Instance)
            {
                Destroy(this);
                return;
            }
        }

        void Start()
        {
        }

        // 毎フレームの更新処理
        void Update()
        {
            // 風制御
            for (int i = 0; i < m_WindList.Count; ++i)
            {
                Wind wind = m_WindList[i];

                switch (wind.type)
                {
                    case 0: // 直線
                        break;
                    case 1: // 球状
                        // With speed 10 and atten 5, speed reaches zero after 2 s and the radius
                        // ends near 10 (10·2 − ½·5·2²) before the wind is removed.
                        wind.radius += wind.speed * Time.deltaTime;
                        wind.speed -= wind.atten * Time.deltaTime;
                        break;
                }
            }

            // スピード再チェック
            for (int i = m_WindList.Count - 1; i >= 0; --i)
            {
                // Directional winds are never weakened here, so one added with a positive speed is
                // not removed by this loop, while one added with speed zero or less is dropped on
                // the next Update.
                if (m_WindList[i].speed <= 0)
                {
                    m_WindList.RemoveAt(i);
                }
            }
        }

        // 直線的な風
        public void AddDirectionalWind(Vector3 dir, float speed, float atten)
        {
            Wind wind = new Wind();
            wind.type = 0;
            wind.pos = Vector3.zero;
            wind.dir = dir.normalized;
            wind.speed = speed;
            wind.radius = float.MaxValue;
            wind.atten = atten;
            m_WindList.Add(wind);
        }

        // 球的な風
        public void AddPointWind(Vector3 pos, float speed, float atten)
        {
            Wind wind = new Wind();
            wind.type = 1;
            wind.pos = pos;
            wind.dir = Vector3.zero;
            wind.speed = speed;
            wind.radius = 0;
            wind.atten = atten;
            m_WindList.Add(wind);
        }

        // ある座標における風の取得
        public Vector4 GetWind(Vector3 pos) {

            Vector3 dir = Vector3.zero;

            for (int i = 0; i < m_WindList.Count; ++i)
            {
                Wind wind = m_WindList[i];

                switch (wind.type)
                {
                    case 0:
                        dir += wind.dir * wind.speed;
                        break;
                    case 1:
                        // A point wind counts only when the query point lies inside its current
                        // radius; a query exactly at the centre adds nothing because
                        // Vector3.Normalize returns zero for a zero vector.
                        if (Utils.SphereToSphere(pos, wind.pos, 0, wind.radius))
                        {
                            dir += Vector3.Normalize(pos - wind.pos) * wind.speed;
                        }
                        break;
                }
            }

            // Returns a unit direction in xyz and the total strength in w; for example (3,0,0)
            // plus (0,4,0) gives (0.6,0.8,0) with strength 5, and with no wind every component is
            // zero.
            float speed = dir.magnitude;
            dir.Normalize();

            return new Vector4(dir.x, dir.y, dir.z, speed);
        }

        void OnGUI()
        {
        }
    }
}
