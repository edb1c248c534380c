-- Stand-in sample data: the GroveSample database that the SQL Server stand-in (TdsServer.cs) serves from
-- MariaDB. start.sh loads it once, as the login's own user grove, so that grove is the definer of the
-- procedures and INFORMATION_SCHEMA.ROUTINES shows their text.

CREATE TABLE Customers (
	CustomerId int NOT NULL PRIMARY KEY,
	Name varchar(50) NOT NULL,
	City char(20),
	Created datetime
);

CREATE TABLE Orders (
	OrderId int NOT NULL PRIMARY KEY,
	CustomerId int NOT NULL,
	OrderDate datetime,
	Amount decimal(10,2),
	Weight float,
	CONSTRAINT FK_Orders_Customers FOREIGN KEY (CustomerId) REFERENCES Customers (CustomerId)
);

CREATE VIEW CustomerTotals AS
	SELECT c.CustomerId, c.Name, COUNT(o.OrderId) AS Orders, SUM(o.Amount) AS Total
	FROM Customers c LEFT JOIN Orders o ON o.CustomerId = c.CustomerId
	GROUP BY c.CustomerId, c.Name;

INSERT INTO Customers VALUES
	(1, 'Alice', 'Berlin', '2004-01-15 09:30:00'),
	(2, 'Bob', 'Paris', '2004-02-20 14:00:00'),
	(3, 'Carol', NULL, NULL);

INSERT INTO Orders VALUES
	(10, 1, '2004-03-01 10:00:00', 125.50, 2.5),
	(11, 1, '2004-04-12 16:45:00', 80.00, 1.25),
	(12, 2, '2004-05-03 08:15:00', 310.99, NULL);

DELIMITER //

CREATE PROCEDURE GetCustomerOrders(IN CustomerId int, IN Since datetime)
BEGIN
	SELECT o.OrderId, o.OrderDate, o.Amount FROM Orders o
	WHERE o.CustomerId = CustomerId AND o.OrderDate >= Since;
END //

CREATE PROCEDURE AddCustomer(IN Name varchar(50), IN City char(20), OUT NewId int)
BEGIN
	SELECT COALESCE(MAX(c.CustomerId), 0) + 1 INTO NewId FROM Customers c;
	INSERT INTO Customers (CustomerId, Name, City, Created) VALUES (NewId, Name, City, NOW());
END //

DELIMITER ;
