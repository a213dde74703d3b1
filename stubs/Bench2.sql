insert into result values (1, 1, '0001', '2026-11-03 10:05', 'B2-02', 'Petrova', 'OK'), (2, 2, '0001', '2026-11-03 11:40', 'B2-03', 'Petrova', 'OK');
insert into result_item values (1, 1, 'Pass'), (1, 2, 'Pass'), (2, 3, '0.12 %'), (2, 4, 'Pass');
