// Stand-in for EZ GUI's UIButton, written from the game's calls.
// Fields and calls for a builder (after AddComponent, which creates the label): name (GameObject name), text or Text,
// scriptWithMethodToInvoke, methodToInvoke, data, SetControlState, Hide, AddInputDelegate, AddValueChangedDelegate;
// UIStateToggleBtn: SetToggleState ("On" or "Off"); UISlider: Value; panels: UIPanelBase.transitions.
// Controls and texts belong to the panel that is their parent (transform); panels of a UIPanelManager are its children.
public class UIButton : AutoSpriteControlBase
{
}
