namespace Welbetor.LS.ICM.EngineeringTool.ViewModel
{
    // COM ポートの変更を通知します。
    public interface IComPortChangable
    {
        // デバイスを開きます。
        void Open();

        // デバイスを閉じます。
        void Close();

        // ポートができるかを確認する
        bool CheckConnection();
    }
}
