#pragma warning disable 1591

[assembly: global::Android.Runtime.ResourceDesignerAttribute("Evlelor.App.Resource", IsApplication=true)]

namespace Evlelor.App
{
	
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues()
		{
		}
		
		public partial class Animation
		{
			
			// aapt resource value: 0x7f040000
			public const int vertical_text = 2130968576;
			
			// aapt resource value: 0x7f040001
			public const int zoom_in = 2130968577;
			
			static Animation()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Animation()
			{
			}
		}
		
		public partial class Attribute
		{
			
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute()
			{
			}
		}
		
		public partial class Color
		{
			
			// aapt resource value: 0x7f070000
			public const int red = 2131165184;
			
			static Color()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color()
			{
			}
		}
		
		public partial class Drawable
		{
			
			// aapt resource value: 0x7f020000
			public const int back_button = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int back_button_bg = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int background = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int barcode_done_button = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int basket_minus = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int basket_plux = 2130837509;
			
			// aapt resource value: 0x7f020006
			public const int basket_remove = 2130837510;
			
			// aapt resource value: 0x7f020007
			public const int button_facebook = 2130837511;
			
			// aapt resource value: 0x7f020008
			public const int button_twitter = 2130837512;
			
			// aapt resource value: 0x7f020009
			public const int button_vk = 2130837513;
			
			// aapt resource value: 0x7f02000a
			public const int card_gold = 2130837514;
			
			// aapt resource value: 0x7f02000b
			public const int card_silver = 2130837515;
			
			// aapt resource value: 0x7f02000c
			public const int card_standart = 2130837516;
			
			// aapt resource value: 0x7f02000d
			public const int cell_background = 2130837517;
			
			// aapt resource value: 0x7f02000e
			public const int checked_check = 2130837518;
			
			// aapt resource value: 0x7f02000f
			public const int empty_basket = 2130837519;
			
			// aapt resource value: 0x7f020010
			public const int finish_order_png = 2130837520;
			
			// aapt resource value: 0x7f020011
			public const int finish_order_tap = 2130837521;
			
			// aapt resource value: 0x7f020012
			public const int get_action_button = 2130837522;
			
			// aapt resource value: 0x7f020013
			public const int get_present_button = 2130837523;
			
			// aapt resource value: 0x7f020014
			public const int Icon = 2130837524;
			
			// aapt resource value: 0x7f020015
			public const int icon_100x100 = 2130837525;
			
			// aapt resource value: 0x7f020016
			public const int icon_114x114 = 2130837526;
			
			// aapt resource value: 0x7f020017
			public const int icon_120x120 = 2130837527;
			
			// aapt resource value: 0x7f020018
			public const int icon_144x144 = 2130837528;
			
			// aapt resource value: 0x7f020019
			public const int icon_29x29 = 2130837529;
			
			// aapt resource value: 0x7f02001a
			public const int icon_50x50 = 2130837530;
			
			// aapt resource value: 0x7f02001b
			public const int icon_512x512 = 2130837531;
			
			// aapt resource value: 0x7f02001c
			public const int icon_57x57 = 2130837532;
			
			// aapt resource value: 0x7f02001d
			public const int icon_58x58 = 2130837533;
			
			// aapt resource value: 0x7f02001e
			public const int icon_72x72 = 2130837534;
			
			// aapt resource value: 0x7f02001f
			public const int launch_icon = 2130837535;
			
			// aapt resource value: 0x7f020020
			public const int line_title_full = 2130837536;
			
			// aapt resource value: 0x7f020021
			public const int loading = 2130837537;
			
			// aapt resource value: 0x7f020022
			public const int loading_1 = 2130837538;
			
			// aapt resource value: 0x7f020023
			public const int loading_10 = 2130837539;
			
			// aapt resource value: 0x7f020024
			public const int loading_11 = 2130837540;
			
			// aapt resource value: 0x7f020025
			public const int loading_12 = 2130837541;
			
			// aapt resource value: 0x7f020026
			public const int loading_2 = 2130837542;
			
			// aapt resource value: 0x7f020027
			public const int loading_3 = 2130837543;
			
			// aapt resource value: 0x7f020028
			public const int loading_4 = 2130837544;
			
			// aapt resource value: 0x7f020029
			public const int loading_5 = 2130837545;
			
			// aapt resource value: 0x7f02002a
			public const int loading_6 = 2130837546;
			
			// aapt resource value: 0x7f02002b
			public const int loading_7 = 2130837547;
			
			// aapt resource value: 0x7f02002c
			public const int loading_8 = 2130837548;
			
			// aapt resource value: 0x7f02002d
			public const int loading_9 = 2130837549;
			
			// aapt resource value: 0x7f02002e
			public const int menu_background = 2130837550;
			
			// aapt resource value: 0x7f02002f
			public const int menu_background_delim = 2130837551;
			
			// aapt resource value: 0x7f020030
			public const int menu_icon = 2130837552;
			
			// aapt resource value: 0x7f020031
			public const int menu_item_action = 2130837553;
			
			// aapt resource value: 0x7f020032
			public const int menu_item_address = 2130837554;
			
			// aapt resource value: 0x7f020033
			public const int menu_item_book = 2130837555;
			
			// aapt resource value: 0x7f020034
			public const int menu_item_call = 2130837556;
			
			// aapt resource value: 0x7f020035
			public const int menu_item_friends = 2130837557;
			
			// aapt resource value: 0x7f020036
			public const int menu_item_get_points = 2130837558;
			
			// aapt resource value: 0x7f020037
			public const int menu_item_get_present = 2130837559;
			
			// aapt resource value: 0x7f020038
			public const int menu_item_history = 2130837560;
			
			// aapt resource value: 0x7f020039
			public const int menu_item_info = 2130837561;
			
			// aapt resource value: 0x7f02003a
			public const int menu_item_menu = 2130837562;
			
			// aapt resource value: 0x7f02003b
			public const int menu_item_news = 2130837563;
			
			// aapt resource value: 0x7f02003c
			public const int menu_item_schedule = 2130837564;
			
			// aapt resource value: 0x7f02003d
			public const int menu_item_tel = 2130837565;
			
			// aapt resource value: 0x7f02003e
			public const int navbar_background = 2130837566;
			
			// aapt resource value: 0x7f02003f
			public const int navigation_back_button = 2130837567;
			
			// aapt resource value: 0x7f020040
			public const int navigation_back_button_tap = 2130837568;
			
			// aapt resource value: 0x7f020041
			public const int navigation_basket_button = 2130837569;
			
			// aapt resource value: 0x7f020042
			public const int navigation_basket_button_tap = 2130837570;
			
			// aapt resource value: 0x7f020043
			public const int navigation_basket_icon = 2130837571;
			
			// aapt resource value: 0x7f020044
			public const int navigation_logo = 2130837572;
			
			// aapt resource value: 0x7f020045
			public const int navigation_top_bg = 2130837573;
			
			// aapt resource value: 0x7f020046
			public const int navigation_top_bg_png = 2130837574;
			
			// aapt resource value: 0x7f020047
			public const int news_date_background = 2130837575;
			
			// aapt resource value: 0x7f020048
			public const int next_button_registration = 2130837576;
			
			// aapt resource value: 0x7f020049
			public const int phone_png = 2130837577;
			
			// aapt resource value: 0x7f02004a
			public const int pin = 2130837578;
			
			// aapt resource value: 0x7f02004b
			public const int pin_red = 2130837579;
			
			// aapt resource value: 0x7f02004c
			public const int points = 2130837580;
			
			// aapt resource value: 0x7f02004d
			public const int present_price_image_bg = 2130837581;
			
			// aapt resource value: 0x7f02004e
			public const int reg_complete = 2130837582;
			
			// aapt resource value: 0x7f02004f
			public const int rounded_edittext = 2130837583;
			
			// aapt resource value: 0x7f020050
			public const int rounded_edittext_focused = 2130837584;
			
			// aapt resource value: 0x7f020051
			public const int rounded_edittext_normal = 2130837585;
			
			// aapt resource value: 0x7f020052
			public const int shop_map_button = 2130837586;
			
			// aapt resource value: 0x7f020053
			public const int splash = 2130837587;
			
			// aapt resource value: 0x7f020054
			public const int unchecked_check = 2130837588;
			
			// aapt resource value: 0x7f020055
			public const int RegistrationForm_PPCheckBoxUnchecked_graph = 2130837589;
			
			// aapt resource value: 0x7f020056
			public const int RegistrationForm_PPCheckBox_graph = 2130837590;
			
			// aapt resource value: 0x7f020057
			public const int beeFoundBackground = 2130837591;
			
			// aapt resource value: 0x7f020058
			public const int logo = 2130837592;
			
			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable()
			{
			}
		}
		
		public partial class Id
		{
			
			// aapt resource value: 0x7f080075
			public const int IntroTextLabel = 2131230837;
			
			// aapt resource value: 0x7f080076
			public const int MessageLabel = 2131230838;
			
			// aapt resource value: 0x7f080077
			public const int ShareTextTextView = 2131230839;
			
			// aapt resource value: 0x7f080004
			public const int actionBg = 2131230724;
			
			// aapt resource value: 0x7f080005
			public const int actionDate = 2131230725;
			
			// aapt resource value: 0x7f080009
			public const int actionDescription = 2131230729;
			
			// aapt resource value: 0x7f080008
			public const int actionDetails = 2131230728;
			
			// aapt resource value: 0x7f080006
			public const int actionImage = 2131230726;
			
			// aapt resource value: 0x7f080002
			public const int actionName = 2131230722;
			
			// aapt resource value: 0x7f080003
			public const int actionShortDescription = 2131230723;
			
			// aapt resource value: 0x7f08003a
			public const int backBg = 2131230778;
			
			// aapt resource value: 0x7f080007
			public const int backButton = 2131230727;
			
			// aapt resource value: 0x7f08005f
			public const int backToPhone = 2131230815;
			
			// aapt resource value: 0x7f080011
			public const int backgroundImage = 2131230737;
			
			// aapt resource value: 0x7f08000d
			public const int barcode = 2131230733;
			
			// aapt resource value: 0x7f080028
			public const int bottomLayout = 2131230760;
			
			// aapt resource value: 0x7f08002b
			public const int buttonActions = 2131230763;
			
			// aapt resource value: 0x7f080030
			public const int buttonAddress = 2131230768;
			
			// aapt resource value: 0x7f080024
			public const int buttonCard = 2131230756;
			
			// aapt resource value: 0x7f080029
			public const int buttonGetPoints = 2131230761;
			
			// aapt resource value: 0x7f08002a
			public const int buttonGetPresent = 2131230762;
			
			// aapt resource value: 0x7f080031
			public const int buttonHystory = 2131230769;
			
			// aapt resource value: 0x7f080032
			public const int buttonInformation = 2131230770;
			
			// aapt resource value: 0x7f08002e
			public const int buttonMenu = 2131230766;
			
			// aapt resource value: 0x7f08002c
			public const int buttonNews = 2131230764;
			
			// aapt resource value: 0x7f08002f
			public const int buttonReserv = 2131230767;
			
			// aapt resource value: 0x7f08002d
			public const int buttonShare = 2131230765;
			
			// aapt resource value: 0x7f080033
			public const int buttonShowHide = 2131230771;
			
			// aapt resource value: 0x7f080010
			public const int card = 2131230736;
			
			// aapt resource value: 0x7f080012
			public const int cardGetPoints = 2131230738;
			
			// aapt resource value: 0x7f080013
			public const int cardGetPresent = 2131230739;
			
			// aapt resource value: 0x7f080020
			public const int categoryListView = 2131230752;
			
			// aapt resource value: 0x7f08006a
			public const int checkPPButton = 2131230826;
			
			// aapt resource value: 0x7f08006b
			public const int checkPPText = 2131230827;
			
			// aapt resource value: 0x7f080014
			public const int clientBalance = 2131230740;
			
			// aapt resource value: 0x7f080015
			public const int clientName = 2131230741;
			
			// aapt resource value: 0x7f080016
			public const int clientNumber = 2131230742;
			
			// aapt resource value: 0x7f08001a
			public const int confirmPhone = 2131230746;
			
			// aapt resource value: 0x7f08001d
			public const int confirmSMS = 2131230749;
			
			// aapt resource value: 0x7f080021
			public const int contentView = 2131230753;
			
			// aapt resource value: 0x7f08006e
			public const int couponBlockFirstLabel = 2131230830;
			
			// aapt resource value: 0x7f08006f
			public const int couponText = 2131230831;
			
			// aapt resource value: 0x7f080065
			public const int dateBlockFirstLabel = 2131230821;
			
			// aapt resource value: 0x7f080066
			public const int dateLayout = 2131230822;
			
			// aapt resource value: 0x7f080067
			public const int datePicker = 2131230823;
			
			// aapt resource value: 0x7f080073
			public const int description = 2131230835;
			
			// aapt resource value: 0x7f080052
			public const int dialog_ratingbar = 2131230802;
			
			// aapt resource value: 0x7f08000f
			public const int doneButton = 2131230735;
			
			// aapt resource value: 0x7f080062
			public const int emailBlockFirstLabel = 2131230818;
			
			// aapt resource value: 0x7f080063
			public const int emailText = 2131230819;
			
			// aapt resource value: 0x7f08003e
			public const int facebookButton = 2131230782;
			
			// aapt resource value: 0x7f080040
			public const int fullscreenButton = 2131230784;
			
			// aapt resource value: 0x7f08000a
			public const int getActionButton = 2131230730;
			
			// aapt resource value: 0x7f08004f
			public const int getPresentButton = 2131230799;
			
			// aapt resource value: 0x7f080001
			public const int imageView = 2131230721;
			
			// aapt resource value: 0x7f08000e
			public const int info = 2131230734;
			
			// aapt resource value: 0x7f080026
			public const int layoutWithMargin = 2131230758;
			
			// aapt resource value: 0x7f08000c
			public const int listView = 2131230732;
			
			// aapt resource value: 0x7f08001f
			public const int madeInButton = 2131230751;
			
			// aapt resource value: 0x7f080000
			public const int mainLayout = 2131230720;
			
			// aapt resource value: 0x7f08007f
			public const int mapButton = 2131230847;
			
			// aapt resource value: 0x7f080022
			public const int menuView = 2131230754;
			
			// aapt resource value: 0x7f080072
			public const int message = 2131230834;
			
			// aapt resource value: 0x7f080042
			public const int messageLabel = 2131230786;
			
			// aapt resource value: 0x7f080071
			public const int name = 2131230833;
			
			// aapt resource value: 0x7f080058
			public const int nameBlockFirstLabel = 2131230808;
			
			// aapt resource value: 0x7f080059
			public const int nameText = 2131230809;
			
			// aapt resource value: 0x7f080036
			public const int newsBg = 2131230774;
			
			// aapt resource value: 0x7f080037
			public const int newsDate = 2131230775;
			
			// aapt resource value: 0x7f080038
			public const int newsDayOfWeek = 2131230776;
			
			// aapt resource value: 0x7f08003c
			public const int newsDescription = 2131230780;
			
			// aapt resource value: 0x7f08003b
			public const int newsDetails = 2131230779;
			
			// aapt resource value: 0x7f080039
			public const int newsImage = 2131230777;
			
			// aapt resource value: 0x7f080034
			public const int newsName = 2131230772;
			
			// aapt resource value: 0x7f080035
			public const int newsSubject = 2131230773;
			
			// aapt resource value: 0x7f080050
			public const int notEnoughPointsLabel = 2131230800;
			
			// aapt resource value: 0x7f080041
			public const int points = 2131230785;
			
			// aapt resource value: 0x7f08003f
			public const int pointsImage = 2131230783;
			
			// aapt resource value: 0x7f080069
			public const int ppRegLabel = 2131230825;
			
			// aapt resource value: 0x7f08006d
			public const int ppShowButton = 2131230829;
			
			// aapt resource value: 0x7f080045
			public const int presentBg = 2131230789;
			
			// aapt resource value: 0x7f08004e
			public const int presentDescription = 2131230798;
			
			// aapt resource value: 0x7f08004b
			public const int presentDetails = 2131230795;
			
			// aapt resource value: 0x7f080048
			public const int presentImage = 2131230792;
			
			// aapt resource value: 0x7f080043
			public const int presentName = 2131230787;
			
			// aapt resource value: 0x7f080046
			public const int presentPrice = 2131230790;
			
			// aapt resource value: 0x7f080047
			public const int presentPriceLabel = 2131230791;
			
			// aapt resource value: 0x7f080044
			public const int presentShortDescription = 2131230788;
			
			// aapt resource value: 0x7f080049
			public const int presentUserBalance = 2131230793;
			
			// aapt resource value: 0x7f080082
			public const int price = 2131230850;
			
			// aapt resource value: 0x7f08004c
			public const int priceBlock = 2131230796;
			
			// aapt resource value: 0x7f080053
			public const int rank_dialog_button = 2131230803;
			
			// aapt resource value: 0x7f080051
			public const int rank_dialog_text1 = 2131230801;
			
			// aapt resource value: 0x7f080057
			public const int recoveryCardButton = 2131230807;
			
			// aapt resource value: 0x7f08005b
			public const int recoveryCardButtonName = 2131230811;
			
			// aapt resource value: 0x7f08005d
			public const int recoveryCardButtonPhone = 2131230813;
			
			// aapt resource value: 0x7f080061
			public const int recoveryCardButtonSMS = 2131230817;
			
			// aapt resource value: 0x7f080055
			public const int registrationDisclaimer = 2131230805;
			
			// aapt resource value: 0x7f080054
			public const int registrationLabel = 2131230804;
			
			// aapt resource value: 0x7f080074
			public const int relativeLayout = 2131230836;
			
			// aapt resource value: 0x7f08000b
			public const int rootLayout = 2131230731;
			
			// aapt resource value: 0x7f080079
			public const int shopAddress = 2131230841;
			
			// aapt resource value: 0x7f08007a
			public const int shopBg = 2131230842;
			
			// aapt resource value: 0x7f08007d
			public const int shopDetails = 2131230845;
			
			// aapt resource value: 0x7f08007b
			public const int shopDistance = 2131230843;
			
			// aapt resource value: 0x7f08007c
			public const int shopImage = 2131230844;
			
			// aapt resource value: 0x7f080078
			public const int shopName = 2131230840;
			
			// aapt resource value: 0x7f08007e
			public const int shopPhone = 2131230846;
			
			// aapt resource value: 0x7f08001b
			public const int smsBlockLabel = 2131230747;
			
			// aapt resource value: 0x7f08005e
			public const int smsFirstLabel = 2131230814;
			
			// aapt resource value: 0x7f08001c
			public const int smsText = 2131230748;
			
			// aapt resource value: 0x7f080056
			public const int startRegistrationButton = 2131230806;
			
			// aapt resource value: 0x7f080081
			public const int tableRow1 = 2131230849;
			
			// aapt resource value: 0x7f080017
			public const int telBlockFirstLabel = 2131230743;
			
			// aapt resource value: 0x7f080018
			public const int telBlockSecondLabel = 2131230744;
			
			// aapt resource value: 0x7f080019
			public const int telText = 2131230745;
			
			// aapt resource value: 0x7f080080
			public const int text = 2131230848;
			
			// aapt resource value: 0x7f08004a
			public const int textView2 = 2131230794;
			
			// aapt resource value: 0x7f08004d
			public const int textView4 = 2131230797;
			
			// aapt resource value: 0x7f080064
			public const int toBirthday = 2131230820;
			
			// aapt resource value: 0x7f08005c
			public const int toConfirm = 2131230812;
			
			// aapt resource value: 0x7f08006c
			public const int toCoupon = 2131230828;
			
			// aapt resource value: 0x7f080060
			public const int toEmail = 2131230816;
			
			// aapt resource value: 0x7f080070
			public const int toEndButton = 2131230832;
			
			// aapt resource value: 0x7f080068
			public const int toPP = 2131230824;
			
			// aapt resource value: 0x7f08005a
			public const int toPhoneButton = 2131230810;
			
			// aapt resource value: 0x7f080023
			public const int topLayout = 2131230755;
			
			// aapt resource value: 0x7f080027
			public const int userBalance = 2131230759;
			
			// aapt resource value: 0x7f080025
			public const int userName = 2131230757;
			
			// aapt resource value: 0x7f08003d
			public const int vkButton = 2131230781;
			
			// aapt resource value: 0x7f08001e
			public const int webView = 2131230750;
			
			// aapt resource value: 0x7f080083
			public const int ItemListView = 2131230851;
			
			// aapt resource value: 0x7f080084
			public const int MainSubtext = 2131230852;
			
			// aapt resource value: 0x7f080085
			public const int MainText = 2131230853;
			
			// aapt resource value: 0x7f080086
			public const int MenuTextViewRow11 = 2131230854;
			
			// aapt resource value: 0x7f080087
			public const int MenuTextViewRow21 = 2131230855;
			
			// aapt resource value: 0x7f080088
			public const int NewsListDetailsDateLabel = 2131230856;
			
			// aapt resource value: 0x7f080089
			public const int NewsListDetailsDateWrapper = 2131230857;
			
			// aapt resource value: 0x7f08008a
			public const int NewsListDetailsDayLabel = 2131230858;
			
			// aapt resource value: 0x7f08008b
			public const int NewsListDetailsDescriptionLabel = 2131230859;
			
			// aapt resource value: 0x7f08008c
			public const int NewsListDetailsLabel = 2131230860;
			
			// aapt resource value: 0x7f08008d
			public const int NewsListImageView = 2131230861;
			
			// aapt resource value: 0x7f08008e
			public const int RightPannelTextView1 = 2131230862;
			
			// aapt resource value: 0x7f08008f
			public const int VKShareButton = 2131230863;
			
			// aapt resource value: 0x7f080090
			public const int actionReadyMessage = 2131230864;
			
			// aapt resource value: 0x7f080091
			public const int actionsDescriptionLabel = 2131230865;
			
			// aapt resource value: 0x7f080092
			public const int actionsDetails = 2131230866;
			
			// aapt resource value: 0x7f080093
			public const int actionsImageView = 2131230867;
			
			// aapt resource value: 0x7f080094
			public const int actionsNameLabel = 2131230868;
			
			// aapt resource value: 0x7f080095
			public const int activateActionButton = 2131230869;
			
			// aapt resource value: 0x7f080096
			public const int backBtn = 2131230870;
			
			// aapt resource value: 0x7f080097
			public const int backFromActionDetailButton = 2131230871;
			
			// aapt resource value: 0x7f080098
			public const int btn_showhide_menu = 2131230872;
			
			// aapt resource value: 0x7f080099
			public const int exitBtn = 2131230873;
			
			// aapt resource value: 0x7f08009a
			public const int facebookShareButton = 2131230874;
			
			// aapt resource value: 0x7f08009b
			public const int header = 2131230875;
			
			// aapt resource value: 0x7f08009c
			public const int infoWebView = 2131230876;
			
			// aapt resource value: 0x7f08009d
			public const int introTextLabel = 2131230877;
			
			// aapt resource value: 0x7f08009e
			public const int menu = 2131230878;
			
			// aapt resource value: 0x7f08009f
			public const int menu_button_actions = 2131230879;
			
			// aapt resource value: 0x7f0800a0
			public const int menu_button_client_discount = 2131230880;
			
			// aapt resource value: 0x7f0800a1
			public const int menu_button_client_discount_event = 2131230881;
			
			// aapt resource value: 0x7f0800a2
			public const int menu_button_hide = 2131230882;
			
			// aapt resource value: 0x7f0800a3
			public const int menu_button_info = 2131230883;
			
			// aapt resource value: 0x7f0800a4
			public const int menu_button_news = 2131230884;
			
			// aapt resource value: 0x7f0800a5
			public const int menu_button_presents = 2131230885;
			
			// aapt resource value: 0x7f0800a6
			public const int menu_button_row1 = 2131230886;
			
			// aapt resource value: 0x7f0800a7
			public const int menu_button_row2 = 2131230887;
			
			// aapt resource value: 0x7f0800a8
			public const int menu_button_row3 = 2131230888;
			
			// aapt resource value: 0x7f0800a9
			public const int menu_button_share = 2131230889;
			
			// aapt resource value: 0x7f0800aa
			public const int menu_main_layout = 2131230890;
			
			// aapt resource value: 0x7f0800ab
			public const int menu_top_layout = 2131230891;
			
			// aapt resource value: 0x7f0800ac
			public const int newsDay = 2131230892;
			
			// aapt resource value: 0x7f0800ad
			public const int newsImageWrapper = 2131230893;
			
			// aapt resource value: 0x7f0800ae
			public const int newsText = 2131230894;
			
			// aapt resource value: 0x7f0800af
			public const int news_image = 2131230895;
			
			// aapt resource value: 0x7f0800b0
			public const int pdfWebView = 2131230896;
			
			// aapt resource value: 0x7f0800b1
			public const int phoneBtn = 2131230897;
			
			// aapt resource value: 0x7f0800b2
			public const int presentListItemBackgroundView = 2131230898;
			
			// aapt resource value: 0x7f0800b3
			public const int presentListItemDescription = 2131230899;
			
			// aapt resource value: 0x7f0800b4
			public const int presentListItemDescriptionArrow = 2131230900;
			
			// aapt resource value: 0x7f0800b5
			public const int presentListItemPricePanel = 2131230901;
			
			// aapt resource value: 0x7f0800b6
			public const int presentListItemPriceTextView = 2131230902;
			
			// aapt resource value: 0x7f0800b7
			public const int presentListItemTitleView = 2131230903;
			
			// aapt resource value: 0x7f0800b8
			public const int presentListView1 = 2131230904;
			
			// aapt resource value: 0x7f0800b9
			public const int registration_birthday_field = 2131230905;
			
			// aapt resource value: 0x7f0800ba
			public const int registration_form_birth_cover = 2131230906;
			
			// aapt resource value: 0x7f0800bb
			public const int registration_form_birthday_next_button = 2131230907;
			
			// aapt resource value: 0x7f0800bc
			public const int registration_form_body = 2131230908;
			
			// aapt resource value: 0x7f0800bd
			public const int registration_form_coupon_field = 2131230909;
			
			// aapt resource value: 0x7f0800be
			public const int registration_form_coupon_label = 2131230910;
			
			// aapt resource value: 0x7f0800bf
			public const int registration_form_coupon_next_button = 2131230911;
			
			// aapt resource value: 0x7f0800c0
			public const int registration_form_date_first_label = 2131230912;
			
			// aapt resource value: 0x7f0800c1
			public const int registration_form_email_field = 2131230913;
			
			// aapt resource value: 0x7f0800c2
			public const int registration_form_email_first_label = 2131230914;
			
			// aapt resource value: 0x7f0800c3
			public const int registration_form_email_next_button = 2131230915;
			
			// aapt resource value: 0x7f0800c4
			public const int registration_form_firstname_field = 2131230916;
			
			// aapt resource value: 0x7f0800c5
			public const int registration_form_name_first_label = 2131230917;
			
			// aapt resource value: 0x7f0800c6
			public const int registration_form_name_next_button = 2131230918;
			
			// aapt resource value: 0x7f0800c7
			public const int registration_form_phone_field = 2131230919;
			
			// aapt resource value: 0x7f0800c8
			public const int registration_form_phone_first_label = 2131230920;
			
			// aapt resource value: 0x7f0800c9
			public const int registration_form_phone_next_button = 2131230921;
			
			// aapt resource value: 0x7f0800ca
			public const int registration_form_pp_accept_checkbox = 2131230922;
			
			// aapt resource value: 0x7f0800cb
			public const int registration_form_pp_accept_checkbox_label = 2131230923;
			
			// aapt resource value: 0x7f0800cc
			public const int registration_form_pp_btn = 2131230924;
			
			// aapt resource value: 0x7f0800cd
			public const int registration_form_pp_label = 2131230925;
			
			// aapt resource value: 0x7f0800ce
			public const int registration_form_pp_next_button = 2131230926;
			
			// aapt resource value: 0x7f0800cf
			public const int registration_form_restore_card_button = 2131230927;
			
			// aapt resource value: 0x7f0800d0
			public const int registration_form_restore_name = 2131230928;
			
			// aapt resource value: 0x7f0800d1
			public const int registration_form_restore_phone = 2131230929;
			
			// aapt resource value: 0x7f0800d2
			public const int registration_form_restore_sms = 2131230930;
			
			// aapt resource value: 0x7f0800d3
			public const int registration_form_sms_back_button = 2131230931;
			
			// aapt resource value: 0x7f0800d4
			public const int registration_form_sms_field = 2131230932;
			
			// aapt resource value: 0x7f0800d5
			public const int registration_form_sms_first_label = 2131230933;
			
			// aapt resource value: 0x7f0800d6
			public const int registration_form_sms_next_button = 2131230934;
			
			// aapt resource value: 0x7f0800d7
			public const int registration_form_start_button = 2131230935;
			
			// aapt resource value: 0x7f0800d8
			public const int registration_form_start_disclaimer = 2131230936;
			
			// aapt resource value: 0x7f0800d9
			public const int registration_form_start_label = 2131230937;
			
			// aapt resource value: 0x7f0800da
			public const int shareFbBtn = 2131230938;
			
			// aapt resource value: 0x7f0800db
			public const int shareTextTextView = 2131230939;
			
			// aapt resource value: 0x7f0800dc
			public const int shareViewHeaderLabel = 2131230940;
			
			// aapt resource value: 0x7f0800dd
			public const int shareViewHeaderWrapper = 2131230941;
			
			// aapt resource value: 0x7f0800de
			public const int shareVkBtn = 2131230942;
			
			// aapt resource value: 0x7f0800df
			public const int share_body = 2131230943;
			
			// aapt resource value: 0x7f0800e0
			public const int share_title = 2131230944;
			
			// aapt resource value: 0x7f0800e1
			public const int shopImageBg = 2131230945;
			
			// aapt resource value: 0x7f0800e2
			public const int shopSite = 2131230946;
			
			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id()
			{
			}
		}
		
		public partial class Layout
		{
			
			// aapt resource value: 0x7f030000
			public const int ActionCellView = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int ActionDetailsView = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int ActionListView = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int BarcodeView = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int CardView = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int ConfirmSMSView = 2130903045;
			
			// aapt resource value: 0x7f030006
			public const int EmptyLinearLayout = 2130903046;
			
			// aapt resource value: 0x7f030007
			public const int InfoView = 2130903047;
			
			// aapt resource value: 0x7f030008
			public const int Main = 2130903048;
			
			// aapt resource value: 0x7f030009
			public const int MainView = 2130903049;
			
			// aapt resource value: 0x7f03000a
			public const int MenuView = 2130903050;
			
			// aapt resource value: 0x7f03000b
			public const int NewsCellView = 2130903051;
			
			// aapt resource value: 0x7f03000c
			public const int NewsDetailsView = 2130903052;
			
			// aapt resource value: 0x7f03000d
			public const int NewsListView = 2130903053;
			
			// aapt resource value: 0x7f03000e
			public const int PDFView = 2130903054;
			
			// aapt resource value: 0x7f03000f
			public const int PointsView = 2130903055;
			
			// aapt resource value: 0x7f030010
			public const int PresentCellView = 2130903056;
			
			// aapt resource value: 0x7f030011
			public const int PresentDetailsView = 2130903057;
			
			// aapt resource value: 0x7f030012
			public const int PresentListView = 2130903058;
			
			// aapt resource value: 0x7f030013
			public const int RatingBar = 2130903059;
			
			// aapt resource value: 0x7f030014
			public const int RegistrationView = 2130903060;
			
			// aapt resource value: 0x7f030015
			public const int ShareDialog = 2130903061;
			
			// aapt resource value: 0x7f030016
			public const int ShareView = 2130903062;
			
			// aapt resource value: 0x7f030017
			public const int ShopCellView = 2130903063;
			
			// aapt resource value: 0x7f030018
			public const int ShopDetailsView = 2130903064;
			
			// aapt resource value: 0x7f030019
			public const int ShopListView = 2130903065;
			
			// aapt resource value: 0x7f03001a
			public const int SimpleSpinnerItem = 2130903066;
			
			// aapt resource value: 0x7f03001b
			public const int SpinnerDropdownItem = 2130903067;
			
			// aapt resource value: 0x7f03001c
			public const int SpinnerDropdownItemDelivery = 2130903068;
			
			// aapt resource value: 0x7f03001d
			public const int SpinnerDropdownItemSort = 2130903069;
			
			// aapt resource value: 0x7f03001e
			public const int NewsDetails = 2130903070;
			
			// aapt resource value: 0x7f03001f
			public const int PresentListItem = 2130903071;
			
			// aapt resource value: 0x7f030020
			public const int RankDialog = 2130903072;
			
			// aapt resource value: 0x7f030021
			public const int ShopDetails = 2130903073;
			
			// aapt resource value: 0x7f030022
			public const int ShopList = 2130903074;
			
			// aapt resource value: 0x7f030023
			public const int actions_details_layout = 2130903075;
			
			// aapt resource value: 0x7f030024
			public const int info_layout = 2130903076;
			
			// aapt resource value: 0x7f030025
			public const int news_list_item_layout = 2130903077;
			
			// aapt resource value: 0x7f030026
			public const int pdf_layout = 2130903078;
			
			// aapt resource value: 0x7f030027
			public const int share_layout = 2130903079;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
		}
		
		public partial class String
		{
			
			// aapt resource value: 0x7f050001
			public const int app_name = 2131034113;
			
			// aapt resource value: 0x7f050000
			public const int hello = 2131034112;
			
			// aapt resource value: 0x7f050003
			public const int menu_basket = 2131034115;
			
			// aapt resource value: 0x7f05000b
			public const int menu_callback = 2131034123;
			
			// aapt resource value: 0x7f050005
			public const int menu_catalog = 2131034117;
			
			// aapt resource value: 0x7f050007
			public const int menu_contacts = 2131034119;
			
			// aapt resource value: 0x7f05000d
			public const int menu_delivery = 2131034125;
			
			// aapt resource value: 0x7f05000c
			public const int menu_exit = 2131034124;
			
			// aapt resource value: 0x7f050004
			public const int menu_home = 2131034116;
			
			// aapt resource value: 0x7f050006
			public const int menu_info = 2131034118;
			
			// aapt resource value: 0x7f050002
			public const int menu_preferences = 2131034114;
			
			// aapt resource value: 0x7f050008
			public const int menu_search = 2131034120;
			
			// aapt resource value: 0x7f05000a
			public const int menu_shops = 2131034122;
			
			// aapt resource value: 0x7f050009
			public const int menu_specoffers = 2131034121;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{
			}
		}
		
		public partial class Style
		{
			
			// aapt resource value: 0x7f060000
			public const int editTextStyle = 2131099648;
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style()
			{
			}
		}
	}
}

#pragma warning restore 1591
