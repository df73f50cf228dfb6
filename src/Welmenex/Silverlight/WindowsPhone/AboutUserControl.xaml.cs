/*
 * A reusable about panel whose captions and links are set through dependency properties. Its own
 * markup binds to them, because the control is its own DataContext. The constructor fills in
 * default captions, and after InitializeComponent it removes either the rate button or the buy
 * button depending on LicenseService.IsTrial, so only one of the two remains. Taps on the author,
 * Twitter and website texts and clicks on the buttons launch phone tasks that are created once in
 * the constructor. Each handler that needs a value returns without acting when that value is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Tasks;
using System.Windows.Resources;

namespace Welmenex.Silverlight.WindowsPhone
{
    public partial class AboutUserControl : UserControl
    {
        /// <summary>
        /// Every property here is registered with null metadata, so it starts at its type's default
        /// value until the constructor or the hosting page sets it.
        /// </summary>
        public static readonly DependencyProperty TwitterProperty = DependencyProperty.Register(
            "Twitter", typeof (string), typeof (AboutUserControl), null);

        public static readonly DependencyProperty WebsiteProperty = DependencyProperty.Register(
            "Website", typeof (string), typeof (AboutUserControl), null);

        public static readonly DependencyProperty EmailSubjectProperty = DependencyProperty.Register(
            "EmailSubject", typeof (string), typeof (AboutUserControl), null);

        public static readonly DependencyProperty EmailBodyProperty = DependencyProperty.Register(
            "EmailBody", typeof (string), typeof (AboutUserControl), null);

        public static readonly DependencyProperty HowToUseHeadlineProperty = DependencyProperty.Register(
            "HowToUseHeadline", typeof (string), typeof (AboutUserControl), null);

        public static readonly DependencyProperty HowToUseTextProperty = DependencyProperty.Register(
            "HowToUseText", typeof (string), typeof (AboutUserControl), null);

        public static readonly DependencyProperty BuyItProperty = DependencyProperty.Register(
            "BuyIt", typeof (string), typeof (AboutUserControl), null);

        public static readonly DependencyProperty FullAppIdProperty = DependencyProperty.Register(
            "FullAppId", typeof (string), typeof (AboutUserControl), null);

        public static readonly DependencyProperty BuyItVisibilityProperty = DependencyProperty.Register(
            "BuyItVisibility", typeof (Visibility), typeof (AboutUserControl), null);

        public static readonly DependencyProperty FeedbackProperty = DependencyProperty.Register(
            "Feedback", typeof (string), typeof (AboutUserControl), null);

        public static readonly DependencyProperty MarketplaceReviewProperty = DependencyProperty.Register(
            "MarketplaceReview", typeof (string), typeof (AboutUserControl), null);

       /// <summary>
       /// Created once in the constructor and reused for every tap.
       /// </summary>
       private readonly MarketplaceDetailTask marketplaceDetailTask;
       private readonly MarketplaceReviewTask marketplaceReviewTask;
       private readonly MarketplaceSearchTask marketplaceSearchTask;
       private readonly WebBrowserTask webBrowserTask;
        
        public AboutUserControl()
        {
            // The defaults are set before InitializeComponent so the bindings see them from the
            // start. Values that the hosting page sets in its markup replace them afterwards.
            HowToUseHeadline = "how to use";
            HowToUseText = "Self explaining.";
            BuyIt = "buy it";
            BuyItVisibility = Visibility.Visible;
            Feedback = "send feedback";
            MarketplaceReview = "like it? please rate";
            // Making the control its own DataContext lets its markup bind to these properties by
            // name.
            DataContext = this;
            InitializeComponent();
            // The button that is not needed is removed from the panel rather than hidden, so it
            // takes no space in the layout.
            if (LicenseService.IsTrial)
            {
                PanelBtn.Children.Remove(BtnMarketplaceReview);
            }
            else
            {
                PanelBtn.Children.Remove(BtnTrial);
            }
            marketplaceReviewTask = new MarketplaceReviewTask();
            marketplaceDetailTask = new MarketplaceDetailTask();
            marketplaceSearchTask = new MarketplaceSearchTask(){SearchTerms = "Welmenex Software Development"};
            webBrowserTask = new WebBrowserTask();
        }

        /// <summary>
        /// Read from the app manifest on each access. This is a plain property, so bindings get no
        /// change notifications from it.
        /// </summary>
        public string ApplicationName
        {
            get { return WmAppManifestHelper.GetApplicationTitle(); }
        }

        public string Version
        {
            get { return WmAppManifestHelper.GetVersionMajorMinor(); }
        }

       public string Twitter
       {
           get { return (string) GetValue(TwitterProperty); }
           set { SetValue(TwitterProperty, value); }
       }
       public string Website
       {
           get { return (string) GetValue(WebsiteProperty); }
           set { SetValue(WebsiteProperty, value); }
       }
        public string EmailSubject
        {
            get { return (string) GetValue(EmailSubjectProperty); }
            set { SetValue(EmailSubjectProperty, value); }
        }
        public string EmailBody
        {
            get { return (string) GetValue(EmailBodyProperty); }
            set { SetValue(EmailBodyProperty, value); }
        }        
        public string HowToUseHeadline
        {
            get { return (string) GetValue(HowToUseHeadlineProperty); }
            set { SetValue(HowToUseHeadlineProperty, value); }
        }
        public string HowToUseText
        {
            get { return (string) GetValue(HowToUseTextProperty); }
            set { SetValue(HowToUseTextProperty, value); }
        }
        public string BuyIt
        {
            get { return (string) GetValue(BuyItProperty); }
            set { SetValue(BuyItProperty, value); }
        }
        public string FullAppId
        {
            get { return (string) GetValue(FullAppIdProperty); }
            set { SetValue(FullAppIdProperty, value); }
        }
        public Visibility BuyItVisibility
        {
            get { return (Visibility) GetValue(BuyItVisibilityProperty); }
            set { SetValue(BuyItVisibilityProperty, value); }
        }        
        public string Feedback
        {
            get { return (string) GetValue(FeedbackProperty); }
            set { SetValue(FeedbackProperty, value); }
        }
        public string MarketplaceReview
        {
            get { return (string) GetValue(MarketplaceReviewProperty); }
            set { SetValue(MarketplaceReviewProperty, value); }
        }

        private void TxtAuthor_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            marketplaceSearchTask.Show();
        }

        private void TxtTwitter_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            // TrimStart removes any number of leading at signs, so "@name" and "name" open the
            // same profile address.
            if (!string.IsNullOrEmpty(Twitter))
            {
                webBrowserTask.Uri = new Uri("http://www.twitter.com/" + Twitter.TrimStart(new[] { '@' }), UriKind.Absolute);
                webBrowserTask.Show();
            }
        }

        private void TxtWeb_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            if (!string.IsNullOrEmpty(Website))
            {
                webBrowserTask.Uri = new Uri("http://" + Website, UriKind.Absolute);
                webBrowserTask.Show();
            }
        }

        private void BtnFeedback_Click(object sender, RoutedEventArgs e)
        {
            // Feedback is offered only when a subject is set; the body is passed on as it is.
            if (!string.IsNullOrEmpty(EmailSubject))
            {
                new EmailService().ShowTask(EmailSubject, EmailBody);
            }
        }

        private void BtnMarketplaceReview_Click(object sender, RoutedEventArgs e)
        {
            marketplaceReviewTask.Show();
        }

        private void BtnTrial_Click(object sender, RoutedEventArgs e)
        {
            // FullAppId is read at click time, so it can be set any time before the button is
            // pressed.
            marketplaceDetailTask.ContentIdentifier = FullAppId;
            marketplaceDetailTask.Show();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a subject the feedback button is made fully transparent rather than removed,
            // so it keeps its place in the layout. Its click handler already does nothing in this
            // case.
            if (string.IsNullOrEmpty(EmailSubject))
            {
                BtnFeedback.Opacity = 0;
            }
        }
    }
}
