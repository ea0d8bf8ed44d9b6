// Stand-in for the UI plug-in's action button (UIActionBtn): a button, as far as this project's callers go.
public class UIActionBtn : UIButton {
}
