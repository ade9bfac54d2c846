#pragma warning disable 1591

namespace Selnotor.Client.Android
{
        public partial class Resource
        {
                
                public partial class Array
                {
                        
                        public const int ic_today = 0x7f030000;
                        
                        static Array()
                        {
                                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
                        }
                        
                        private Array()
                        {
                        }
                }
                
                public partial class Attribute
                {
                        
                        public const int alertDialogIcon = 0x7f040000;
                        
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
                        
                        public const int bgr_tertiary_textfield = 0x7f060000;
                        public const int black = 0x7f060001;
                        public const int calendar_highlight = 0x7f060002;
                        public const int calendar_highlight_text = 0x7f060003;
                        public const int calendar_holiday = 0x7f060004;
                        public const int calendar_selected = 0x7f060005;
                        public const int color_actionbar_icon = 0x7f060006;
                        public const int colorPrimary = 0x7f060007;
                        public const int darkGreen = 0x7f060008;
                        public const int darkRed = 0x7f060009;
                        public const int green = 0x7f06000a;
                        public const int md_grey_100 = 0x7f06000b;
                        public const int neutral = 0x7f06000c;
                        public const int singular_primaryDark = 0x7f06000d;
                        public const int timeentryNonProductiveColor = 0x7f06000e;
                        public const int timeentryProductiveColor = 0x7f06000f;
                        public const int txt_color_secondary_action = 0x7f060010;
                        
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
                        
                        public const int appicon = 0x7f080000;
                        public const int ic_today = 0x7f080001;
                        public const int ic_warning_white_24dp = 0x7f080002;
                        public const int SpanBackground = 0x7f080003;
                        public const int SpanBackgroundNegative = 0x7f080004;
                        public const int trending_down = 0x7f080005;
                        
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
                        
                        public const int accept = 0x7f090000;
                        public const int action_month_view = 0x7f090001;
                        public const int action_nextmonth = 0x7f090002;
                        public const int action_previousmonth = 0x7f090003;
                        public const int action_showPdf = 0x7f090004;
                        public const int action_today = 0x7f090005;
                        public const int action_week_view = 0x7f090006;
                        public const int actual_sum = 0x7f090007;
                        public const int amendmentNew = 0x7f090008;
                        public const int amendmentOld = 0x7f090009;
                        public const int amendmentResponseList = 0x7f09000a;
                        public const int breaks = 0x7f09000b;
                        public const int calendar_fragment_toolbar = 0x7f09000c;
                        public const int calendar_recycler_view = 0x7f09000d;
                        public const int calendarView = 0x7f09000e;
                        public const int comment = 0x7f09000f;
                        public const int content_frame = 0x7f090010;
                        public const int costcenter = 0x7f090011;
                        public const int date = 0x7f090012;
                        public const int days = 0x7f090013;
                        public const int delete = 0x7f090014;
                        public const int difference_sum = 0x7f090015;
                        public const int domain = 0x7f090016;
                        public const int drawer_fullname = 0x7f090017;
                        public const int drawer_layout = 0x7f090018;
                        public const int DrawerContent = 0x7f090019;
                        public const int fab_add_absence = 0x7f09001a;
                        public const int fab_add_rapport = 0x7f09001b;
                        public const int fab_calendar_menu = 0x7f09001c;
                        public const int fab_choose_picture = 0x7f09001d;
                        public const int fab_take_picture = 0x7f09001e;
                        public const int floating_menu = 0x7f09001f;
                        public const int fragment_frame = 0x7f090020;
                        public const int from_date = 0x7f090021;
                        public const int from_time = 0x7f090022;
                        public const int group_navBarLoggedInOnly = 0x7f090023;
                        public const int images = 0x7f090024;
                        public const int job = 0x7f090025;
                        public const int locked = 0x7f090026;
                        public const int login = 0x7f090027;
                        public const int nav_amendment = 0x7f090028;
                        public const int nav_calendar = 0x7f090029;
                        public const int nav_home = 0x7f09002a;
                        public const int nav_login = 0x7f09002b;
                        public const int nav_logout = 0x7f09002c;
                        public const int nav_settings = 0x7f09002d;
                        public const int nav_view = 0x7f09002e;
                        public const int password = 0x7f09002f;
                        public const int reject = 0x7f090030;
                        public const int remove_picture = 0x7f090031;
                        public const int rvAmendments = 0x7f090032;
                        public const int save = 0x7f090033;
                        public const int subcostcenter = 0x7f090034;
                        public const int target_sum = 0x7f090035;
                        public const int text_box = 0x7f090036;
                        public const int text_box_layout = 0x7f090037;
                        public const int to_date = 0x7f090038;
                        public const int to_time = 0x7f090039;
                        public const int toolbar = 0x7f09003a;
                        public const int toolbare = 0x7f09003b;
                        public const int type = 0x7f09003c;
                        public const int username = 0x7f09003d;
                        public const int version = 0x7f09003e;
                        public const int working_through_breaks = 0x7f09003f;
                        public const int working_time = 0x7f090040;
                        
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
                        
                        public const int absence = 0x7f0c0000;
                        public const int AmendmentView = 0x7f0c0001;
                        public const int dialog_note_layout = 0x7f0c0002;
                        public const int DrawerView = 0x7f0c0003;
                        public const int fragment_about = 0x7f0c0004;
                        public const int fragment_amendments = 0x7f0c0005;
                        public const int fragment_calendar = 0x7f0c0006;
                        public const int LoginView = 0x7f0c0007;
                        public const int monthlyoverview_item = 0x7f0c0008;
                        public const int monthlyoverview_layout = 0x7f0c0009;
                        public const int rapport = 0x7f0c000a;
                        public const int simpleitem_absence_calendar_layout = 0x7f0c000b;
                        public const int simpleitem_amendment_layout = 0x7f0c000c;
                        public const int simpleitem_amendment_time_entry_layout = 0x7f0c000d;
                        public const int simpleitem_amendment_without_costandsubcenter_layout = 0x7f0c000e;
                        public const int simpleitem_amendment_without_subcostcenter_layout = 0x7f0c000f;
                        public const int simpleitem_image = 0x7f0c0010;
                        public const int simpleitem_message_received = 0x7f0c0011;
                        public const int simpleitem_message_sent = 0x7f0c0012;
                        public const int simpleitem_spinner_description = 0x7f0c0013;
                        public const int simpleitem_spinner_name = 0x7f0c0014;
                        public const int simpleitem_timeentry_calendar_with_costandsubcenter_layout = 0x7f0c0015;
                        public const int simpleitem_timeentry_calendar_with_costcenter_layout = 0x7f0c0016;
                        public const int simpleitem_timeentry_calendar_without_costcenter_layout = 0x7f0c0017;
                        public const int splash_screen = 0x7f0c0018;
                        public const int TimeEntryOverviewAbsenceItemView = 0x7f0c006e;
                        public const int TimeEntryOverviewTimeEntryItemView = 0x7f0c006d;
                        public const int TimeEntryOverviewTimeEntryItemViewCostcenter = 0x7f0c0070;
                        public const int TimeEntryOverviewTimeEntryItemViewCostcenterSubconstcenter = 0x7f0c006f;
                        
                        static Layout()
                        {
                                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
                        }
                        
                        private Layout()
                        {
                        }
                }
                
                public partial class Menu
                {
                        
                        public const int calendar = 0x7f0d0000;
                        public const int drawer_menu = 0x7f0d0001;
                        public const int entry_menu = 0x7f0d0002;
                        public const int menu_amendment = 0x7f0d0003;
                        public const int menu_monthlyoverview = 0x7f0d0004;
                        public const int rapport_menu = 0x7f0d0005;
                        
                        static Menu()
                        {
                                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
                        }
                        
                        private Menu()
                        {
                        }
                }
                
                public partial class String
                {
                        
                        public const int absence_deleted = 0x7f100000;
                        public const int absence_saved = 0x7f100001;
                        public const int absence_validation_error_title = 0x7f100002;
                        public const int absencelist_header = 0x7f100003;
                        public const int AbsenceView_StartTime_Before_EndTime_Error = 0x7f100004;
                        public const int AbsenceView_Type = 0x7f100005;
                        public const int AbsenceView_Type_Empty_Error = 0x7f100006;
                        public const int action_month_view = 0x7f100007;
                        public const int action_nextmonth = 0x7f100008;
                        public const int action_previousmonth = 0x7f100009;
                        public const int action_showPdf = 0x7f10000a;
                        public const int action_today = 0x7f10000b;
                        public const int action_week_view = 0x7f10000c;
                        public const int actionType_cancel = 0x7f10000d;
                        public const int actionType_no = 0x7f10000e;
                        public const int actionType_ok = 0x7f10000f;
                        public const int actionType_yes = 0x7f100010;
                        public const int add_absence = 0x7f100011;
                        public const int add_rapport = 0x7f100012;
                        public const int ALL_DAY = 0x7f100013;
                        public const int Amendment = 0x7f100014;
                        public const int amendment_accept = 0x7f100015;
                        public const int amendment_accept_dialog_question = 0x7f100016;
                        public const int amendment_accept_dialog_title = 0x7f100017;
                        public const int amendment_accepted_message = 0x7f100018;
                        public const int amendment_original = 0x7f100019;
                        public const int amendment_reject = 0x7f10001a;
                        public const int amendment_rejected_message = 0x7f10001b;
                        public const int amendment_suggested = 0x7f10001c;
                        public const int AmendmentReject_Message_Empty_Error = 0x7f10001d;
                        public const int amendments = 0x7f10001e;
                        public const int choose_picture = 0x7f10001f;
                        public const int ClockInOutType_Break = 0x7f100020;
                        public const int ClockInOutType_BreakOptional = 0x7f100021;
                        public const int ClockInOutType_Work = 0x7f100022;
                        public const int closeDrawer = 0x7f100023;
                        public const int comment = 0x7f100024;
                        public const int delete = 0x7f100025;
                        public const int drawer_close = 0x7f100026;
                        public const int drawer_open = 0x7f100027;
                        public const int END = 0x7f100028;
                        public const int error_requiredField = 0x7f100029;
                        public const int generate_pdf = 0x7f10002a;
                        public const int generate_pdf_error_text = 0x7f10002b;
                        public const int generate_pdf_error_title = 0x7f10002c;
                        public const int loading_data = 0x7f10002d;
                        public const int locked = 0x7f10002e;
                        public const int login = 0x7f10002f;
                        public const int login_domain = 0x7f100030;
                        public const int login_failed = 0x7f100031;
                        public const int login_password = 0x7f100032;
                        public const int login_progress = 0x7f100033;
                        public const int login_success_client = 0x7f100034;
                        public const int login_success_server = 0x7f100035;
                        public const int login_username = 0x7f100036;
                        public const int logout_done = 0x7f100037;
                        public const int nav_amendment = 0x7f100038;
                        public const int nav_calendar = 0x7f100039;
                        public const int nav_home = 0x7f10003a;
                        public const int nav_login = 0x7f10003b;
                        public const int nav_logout = 0x7f10003c;
                        public const int nav_settings = 0x7f10003d;
                        public const int navbar_today_header = 0x7f10003e;
                        public const int okay = 0x7f10003f;
                        public const int openDrawer = 0x7f100040;
                        public const int pref_about_btn = 0x7f100041;
                        public const int pref_copydb = 0x7f100042;
                        public const int pref_copyfiles = 0x7f100043;
                        public const int pref_debug_btn = 0x7f100044;
                        public const int pref_deletedb = 0x7f100045;
                        public const int pref_download = 0x7f100046;
                        public const int pref_fullSync = 0x7f100047;
                        public const int pref_upload = 0x7f100048;
                        public const int Preferences_About = 0x7f100049;
                        public const int Preferences_Logout = 0x7f10004a;
                        public const int Preferences_Sync = 0x7f10004b;
                        public const int rapport_delete_dialog_question = 0x7f10004c;
                        public const int rapport_delete_dialog_title = 0x7f10004d;
                        public const int rapport_delete_image_dialog_question = 0x7f10004e;
                        public const int rapport_delete_image_dialog_title = 0x7f10004f;
                        public const int rapport_deleted = 0x7f100050;
                        public const int rapport_saved = 0x7f100051;
                        public const int rapport_validation_error_title = 0x7f100052;
                        public const int rapport_workingtime_information_none_defined = 0x7f100053;
                        public const int rapport_workingtime_information_text = 0x7f100054;
                        public const int rapport_workingtime_information_title = 0x7f100055;
                        public const int RapportView_Costcenter = 0x7f100056;
                        public const int RapportView_Costcenter_Archived = 0x7f100057;
                        public const int RapportView_Costcenter_Empty_Error = 0x7f100058;
                        public const int RapportView_EndTime_After_Job_Error = 0x7f100059;
                        public const int RapportView_EndTime_In_Future = 0x7f10005a;
                        public const int RapportView_StartTime_Before_Job_Error = 0x7f10005b;
                        public const int RapportView_StartTime_In_Future = 0x7f10005c;
                        public const int RapportView_SubCostcenter = 0x7f10005d;
                        public const int RapportView_SubCostcenter_Archived = 0x7f10005e;
                        public const int RapportView_SubCostcenter_Empty_Error = 0x7f10005f;
                        public const int RapportView_SubCostcenter_Invalid = 0x7f100060;
                        public const int remove_picture = 0x7f100061;
                        public const int save = 0x7f100062;
                        public const int settings = 0x7f100063;
                        public const int take_picture = 0x7f100064;
                        public const int timeentry_deletingdata = 0x7f100065;
                        public const int timeentry_saveimage = 0x7f100066;
                        public const int timesheetlist_header = 0x7f100067;
                        public const int title_enterNote = 0x7f100068;
                        public const int today = 0x7f100069;
                        public const int tomorrow = 0x7f10006a;
                        public const int working_through_breaks = 0x7f10006b;
                        public const int working_time = 0x7f10006c;
                        public const int yesterday = 0x7f10006d;
                        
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
                        
                        public const int AppAlertDialogTheme = 0x7f110000;
                        public const int AppDialog = 0x7f110001;
                        public const int AppTheme = 0x7f110002;
                        public const int AppTheme_Splash = 0x7f110003;
                        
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
