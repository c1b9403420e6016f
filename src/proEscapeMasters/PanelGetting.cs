/*
 * Reward popup with one image and a dismiss button. SetRaw either loads a texture from a resource
 * path or takes a Texture directly, and it does nothing if the image has not been bound yet. The
 * button plays the click sound and hides the panel.
 */
using UnityEngine.UI;
using UnityEngine;

namespace proEscapeMasters
{
    public class PanelGetting : BasePanel
    {
        private Text m_txtTitle;

        private RawImage m_rawImage;

        private Button m_btnIKnow;

        public void SetRaw( string str)
        {
            __SetRaw( str );
        }
        public void SetRaw( Texture tex )
        {
            __SetRaw( tex );
        }

        public PanelGetting()
        {

            ABpath( "Panel/PanelGetting" );
        }

        protected override void _OnInit()
        {
            m_txtTitle = m_myTran.Find( "Top/Text" ).GetComponent<Text>();

            m_rawImage = m_myTran.Find( "Center/RawImage" ).GetComponent<RawImage>();

            m_btnIKnow = m_myTran.Find( "btnIKnow" ).GetComponent<Button>();

        }

        protected override void _AddEvent()
        {
            m_btnIKnow.onClick.AddListener( __OnIKnow );
        }

        /// <summary>
        /// The string is passed to ResourcesLoadTexture, for example "Cars/3".
        /// </summary>
        void __SetRaw( string str )
        {
            if(m_rawImage!=null)
            {
                m_rawImage.texture = MainManager.Instance.ResourcesLoadTexture( str );
            }
        }
        void __SetRaw( Texture tex )
        {
            if ( m_rawImage != null )
            {
                m_rawImage.texture = tex;
            }
        }
        void __OnIKnow()
        {
            MainManager.Instance.PlayAudio( 2 , false );
            UIManager.Instance.HidePanel<PanelGetting>();
        }

        /// <summary>
        /// Nothing to release, because this panel registers no manager callbacks.
        /// </summary>
        protected override void _RemoveAtAll()
        {

        }

        protected override void _OnDestroy()
        {
            base._OnDestroy();
        }
    }
}
