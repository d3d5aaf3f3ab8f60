/*
 * A pair of methods: UpdateData loads the view model's data and SaveData persists it.
 */
namespace SystemOptimizer.ViewModel.Settings
{
	public interface IPersistentVM
	{
		void UpdateData();
		void SaveData();
	}
}
