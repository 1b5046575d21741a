// Stand-in for the outside application framework's shop dialogs.
namespace AbDefault.Model.Pricing.Remote.Enums;

public enum Dialog { ClickDialog }
