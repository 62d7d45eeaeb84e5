using CommunityToolkit.Mvvm.Messaging.Messages;

/// <summary>
/// Message to dislay warnings / errors to the user
/// </summary>
public class StatusMessage(string value) : ValueChangedMessage<string>(value)
{
}
