/*
 * Runs a credits window that lists sources, each linked to a web page. Awake attaches a Window to
 * the first child. Start finds the back button and scroll view, loads the row prefab and creates
 * one row for each Add call. Update ignores input while a scene is loading or the window is
 * closed. Otherwise a row's link button opens its URL and the back button closes the window. Open
 * and IsClosed pass through to that Window.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Dorratec
{
    public class Canvas_Credit : MonoBehaviour
    {
        /// <summary>
        /// 製作者情報のURL一覧
        /// </summary>
        List<Credit> m_Credits = new List<Credit>();

        /// <summary>
        /// Credit
        /// </summary>
        class Credit
        {
            public string url;		//リンク
            public GameObject ui;	//生成したcreditのゲームオブジェクト
            public Button btn;		//リンクボタン
        }

        Window m_Window;	//ウインドウ
        Button m_btnBack;	//戻るボタン
        ScrollRect m_ScrollRect;//スクロールビュー
        UnityEngine.Object m_CreditResource;//creditのプレハブ


        void Awake()
        {
            // Done in Awake so the Window exists before any Start runs, including code that calls
            // Open.
            m_Window = transform.GetChild(0).gameObject.AddComponent<Window>();
        }
        void Start()
        {
            //戻るボタンを取得
            m_btnBack = Utils.FindChild(transform, "backButton").GetComponent<Button>();
            //スクロールビューを取得
            m_ScrollRect = Utils.FindChild(transform, "ScrollView").GetComponent<ScrollRect>();
            //Creditのプレハブをロード
            m_CreditResource = Resources.Load("Buff_ins/UI/p_UI_CreditChild");

            //下をみて、SE,BGM,URLをセットさせて、Addメソッドで一覧に作成している
            //それぞれ人数が違うので、個別、途中で作成せざる負えない

            Add("http://osabisi.sakura.ne.jp/m2/", "SE", "ザ・マッチメイカァズ2nd 様"); //ではＳＥ音声をお借りしております。本作品はその出展により成り立っています。
            // Rows appear from top to bottom in the order of these calls.
            Add("http://maoudamashii.jokersounds.com/", "SE", "魔王魂 様");  //では、ＳＥ音声をお借りしております。本作品はその出展により成り立っています。
            Add("http://music-studio.example/", "BGM", "サンプル音楽工房 様"); //では、ＢＧＭ音源をお借りしております。本作品はその出展により成り立っています。
            Add("http://composer.example/material/00001", "BGM", "山田 花子 様");
        }

        /// <summary>
        /// 表示の追加
        /// </summary>
        /// <param name="url"></param>
        /// <param name="junre"></param>
        /// <param name="info"></param>
        private void Add(string url, string junre, string info)
        {
            //ジャンルに新しい席をつくり、urlを引数のurlに変更する


            Credit credit = new Credit();
            // Each row is placed 59 units below the one before it: the count is read before this
            // row is added, so rows land at y 0, -59, -118.
            credit.ui = Instantiate(
                m_CreditResource,
                new Vector3(-16, -59 * m_Credits.Count, 0),
                Quaternion.identity) as GameObject;

            Transform trans = credit.ui.transform;
            // Passing false keeps the spawn position as the row's local position inside the scroll
            // content.
            trans.SetParent(m_ScrollRect.content, false);   //新しく作成したもの(trans)の、親スクリプトビュー内のコンテンツ。うむ。

            //リンクボタンを取得
            credit.btn = Utils.FindChild(trans, "button_link").GetComponent<Button>();
            credit.url = url;
            m_Credits.Add(credit);

            //ジャンル
            Utils.FindChild(trans, "junre").GetComponent<Text>().text = junre;
            //xxxをお借りしているとか、文言
            Utils.FindChild(trans, "CreditInfo").GetComponent<Text>().text = info;
        }

        void Update()
        {
            // While the window is closed, none of its buttons are checked.
            if (Singleton<SceneMgr>.Instance.IsLoading() || m_Window.IsClosed())
            {
                return;
            }

            foreach (Credit credit in m_Credits)
            {
                if (ButtonMgr.Instance.Clicked(credit.btn, "Next"))
                {
                    Application.OpenURL(credit.url);
                }
            }

            if (ButtonMgr.Instance.Clicked(m_btnBack, "Prev"))
            {
                m_Window.Close();
            }
        }

        public void Open()
        {
            m_Window.Open();
        }

        public bool IsClosed()
        {
            return m_Window.IsClosed();
        }
    }
}
