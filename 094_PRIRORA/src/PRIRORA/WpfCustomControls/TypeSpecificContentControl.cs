/*
 * Chooses what a ContentControl shows from three dependency properties. A change to WantedContent,
 * WantedContentTemplate or DefaultContentTemplate reruns UpdateDisplay. If the wanted template's
 * DataType is a Type and WantedContent is an instance of it, WantedContent is shown with that
 * template. Otherwise it is shown with DefaultContentTemplate when one is set, and if neither
 * applies, Content and ContentTemplate are cleared. The read-only IsDisplaying then tells whether
 * both Content and ContentTemplate are non-null.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    public class TypeSpecificContentControl : ContentControl
    {
        #region PUBLIC PROPERTIES

        public TypeSpecificContentControl()
        {
        }


        /// <summary>
        /// A change to this property reruns UpdateDisplay, as do the two below. Setting several of
        /// them in turn passes through intermediate displays, and any Content set directly is
        /// overwritten on the next change.
        /// </summary>
        public static readonly DependencyProperty WantedContentTemplateProperty
            = DependencyProperty.Register(
                "WantedContentTemplate", typeof (DataTemplate),
                typeof (TypeSpecificContentControl),
                new PropertyMetadata(default(DataTemplate), (o,args)=>((TypeSpecificContentControl)o).OnWantedContentTemplateChanged()));

        private void OnWantedContentTemplateChanged()
        {
            UpdateDisplay();
        }

        public DataTemplate WantedContentTemplate
        {
            get { return(DataTemplate) GetValue(WantedContentTemplateProperty); }
            set { SetValue(WantedContentTemplateProperty, value); }
        }

        public static readonly DependencyProperty DefaultContentTemplateProperty
            = DependencyProperty.Register(
                "DefaultContentTemplate", typeof (DataTemplate),
                typeof (TypeSpecificContentControl),
                new PropertyMetadata(default(DataTemplate), (o, args) => ((TypeSpecificContentControl) o).OnDefaultContentTemplateChanged()));

        private void OnDefaultContentTemplateChanged()
        {
            UpdateDisplay();
        }

        public DataTemplate DefaultContentTemplate
        {
            get { return (DataTemplate)GetValue(DefaultContentTemplateProperty); }
            set { SetValue(DefaultContentTemplateProperty, value); }
        }

        public static readonly DependencyProperty WantedContentProperty
            = DependencyProperty.Register(
                "WantedContent", typeof (object),
                typeof (TypeSpecificContentControl),
                new PropertyMetadata(default(object), (o, args) => ((TypeSpecificContentControl) o).OnWantedContentChanged()));

        private void OnWantedContentChanged()
        {
            UpdateDisplay();
        }

        public object WantedContent
        {
            get { return GetValue(WantedContentProperty); }
            set { SetValue(WantedContentProperty, value); }
        }

        /// <summary>
        /// Registered read-only, so values are set only through this key; the property's setter is
        /// private and used by UpdateDisplay.
        /// </summary>
        public static readonly DependencyPropertyKey IsDisplayingPropertyKey
            = DependencyProperty.RegisterReadOnly(
                "IsDisplaying", typeof (bool),
                typeof (TypeSpecificContentControl),
                new PropertyMetadata(false));

        public bool IsDisplaying
        {
            get { return (bool)GetValue(IsDisplayingPropertyKey.DependencyProperty); }
            private set { SetValue(IsDisplayingPropertyKey, value); }
        }

        #endregion PUBLIC PROPERTIES

        #region METHODS

        private void UpdateDisplay()
        {
            Type typeToMatch = null;

            // WantedContentTemplate.DataType is required
            // to be of type Type (WPF doesn't expose this, so cannot use a strict type constraint)
            // this isn't a performance critical path
            if (WantedContentTemplate != null)
            {
                // DataType is typed as object. A value that is not a Type leaves typeToMatch null,
                // which rules out the wanted template.
                typeToMatch = WantedContentTemplate.DataType as Type;
            }

            // IsInstanceOfType also accepts derived types and is false for null. Example: with
            // DataType typeof(string), WantedContent "abc" uses the wanted template, while
            // WantedContent 5 falls through to the default template.
            if (typeToMatch != null && typeToMatch.IsInstanceOfType(WantedContent))
            {
                Content = WantedContent;
                ContentTemplate = WantedContentTemplate;
            }
            else if (DefaultContentTemplate != null)
            {
                // The default template receives WantedContent even when its type did not match,
                // including null.
                Content = WantedContent;
                ContentTemplate = DefaultContentTemplate;
            }
            else
            {
                Content = null;
                ContentTemplate = null;
            }

            // False whenever WantedContent is null, even when a default template is set.
            IsDisplaying = Content != null && ContentTemplate != null;
        }

        #endregion METHODS
    }
}
