using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The cars on sale, with their price and the currency they are bought with.
/// </summary>
public static class ShopManager {

	public enum TypeBuy {
		coins,
		cash
	}

	public class ShopCar {
		public int id;
		public int price;
		public TypeBuy typeBuy;
		public int world;

		public ShopCar(int id, int price, TypeBuy typeBuy, int world) {
			this.id = id;
			this.price = price;
			this.typeBuy = typeBuy;
			this.world = world;
		}
	}

	public static List<ShopCar> Cars = new List<ShopCar>() {
		new ShopCar(1, 0, TypeBuy.coins, 1),
		new ShopCar(2, 8000, TypeBuy.coins, 1),
		new ShopCar(3, 15000, TypeBuy.coins, 2),
		new ShopCar(4, 3, TypeBuy.cash, 2),
		new ShopCar(5, 30000, TypeBuy.coins, 3),
		new ShopCar(6, 5, TypeBuy.cash, 3),
	};

	public static int GetCarIndexFromId(int carId) {
		return Cars.FindIndex(c => c.id == carId);
	}

	/// <summary>
	/// The dearest car of the world, or of the last world with cars.
	/// </summary>
	public static ShopCar GetCarToSuggest(int world) {
		ShopCar suggested = Cars[0];
		foreach (ShopCar c in Cars) {
			if (c.world <= world && c.typeBuy == TypeBuy.coins && c.price >= suggested.price) {
				suggested = c;
			}
		}
		return suggested;
	}
}
