/// <summary>
/// Plain data holder for payment timing values, in the units the consuming code expects.
/// </summary>
public class PaymentTimers
{
    //Таймер ожидания верификации покупки
    public float VerifyPaymentTime;
    //Задержка между записью в очередь оплат
    public float VerifyDelayPaymentTime;
    //Таймер ожидания оплаты, если оплачиваем 1ую покупку за уровень
    public float FirstMinuteVerifyTime;
}
